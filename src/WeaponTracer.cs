/*
 * Draws a pooled hit-scan tracer whose public fields the caller fills in. Update waits out m_delay
 * and then fires the muzzle, force and audio effects. After that it moves the beam's head from
 * m_start to m_destination at the tracer speed and shapes its length. The target's visual hit
 * triggers once when the head arrives, and the tracer returns to the pool after its tail passes.
 */
using System.Collections;
using UnityEngine;

public class WeaponTracer : MonoBehaviour
{
	public Vector3 m_start;
	public Vector3 m_destination;
	public WeaponProperties m_definition;
	public Transform m_startNode;
	public float m_delay;
	public Vector3 m_offset;
	public Car m_target;
	public WeaponInstance.HitType m_hitType; // save for when visual charge vs damage applied
	public int m_points;
	public Car m_source;
	public WeaponVisual m_weaponVisualDef;
	public int m_index = 0;

	private bool m_playedVHit = false;

	private bool m_locked;

	public ParticleSystem m_particleSystem;

	private float m_rayDistance = 0.0f;
	private bool m_finished = false;

	/// <summary>
	/// Clears only the per-shot progress. m_locked, m_delay and the public shot fields keep their
	/// values.
	/// </summary>
	private void OnEnable()
	{
		m_rayDistance = 0.0f;
		m_finished = false;
		m_playedVHit = false;
	}

	public void Lock()
	{
		m_locked = true;
		foreach (var ps in transform.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Pause();
		}
	}
		
	void Update()
	{
		if (m_finished || Time.deltaTime == 0.0f || m_locked)
		{
			return;
		}
		
		// handles offset delay between eachshot tracer and hitblast
		if (m_delay > 0)
		{
			m_delay -= Time.deltaTime;
			if (m_delay <= 0 && m_weaponVisualDef != null)
			{
				if (m_target != null)
				{
					m_destination = m_target.transform.position + m_offset;
					transform.position = m_destination;
				}
				// Once the delay is over, the start snaps to the spawn transform at m_index, which
				// must be a valid index into m_spawnTransforms.
				m_start = m_weaponVisualDef.m_spawnTransforms[m_index].position;
				transform.rotation = Quaternion.LookRotation((m_destination - m_weaponVisualDef.m_spawnTransforms[m_index].transform.position).normalized);
				if (m_definition.m_playShootEffectEveryTracer)
				{
					Game.Instance.TryPooledInstantiateSelfReturn(m_definition.m_fireVisual, m_weaponVisualDef.m_instantiateFireVisualParent, m_weaponVisualDef.m_spawnTransforms[m_index].position, (m_definition.m_fireVisual.rotation * m_weaponVisualDef.m_spawnTransforms[m_index].rotation));
				}
				if (m_definition.m_fireForceEffectIndividual != null && m_target != null)
				{
					m_source.ApplyForceEffect(m_definition.m_fireForceEffectIndividual, m_source.HitDirectionVectorFrom(m_target));
					if (m_source == Car.LocalPlayerCar)
					{
						Game.Instance.Camera.ApplyForceEffect(m_definition.m_fireForceEffectIndividual);
					}
				}
				m_definition.m_fireAudioLink.Play(m_weaponVisualDef.m_spawnTransforms[m_index], false);
			}

			return;
		}

		// The destination follows a moving target every frame.
		if (m_target != null)
		{
			m_destination = m_target.transform.position + m_offset;
			transform.position = m_destination;

			if (m_weaponVisualDef != null)
			{
				transform.rotation = Quaternion.LookRotation((m_destination - m_weaponVisualDef.m_spawnTransforms[m_index].transform.position).normalized);
			}
		}

		float totalDistance = 0f;
		float distance = (m_destination - m_start).magnitude;

		// totalDistance is how far the head travels before the tail catches up. A 1-unit shot with
		// a 1.5 maximum gives 2, and a 10-unit shot gives 11.5.
		if (distance < m_definition.m_maxTracerLength)
		{
			totalDistance = distance * 2;
		}
		else
		{
			totalDistance = distance + m_definition.m_maxTracerLength;
		}

		//	move beam
		if (m_rayDistance >= distance)
		{
			// The head stops at the destination while the tail keeps closing in.
			transform.position = m_start + distance * (m_destination - m_start).normalized;
		}
		else
		{
			transform.position = m_start + m_rayDistance * (m_destination - m_start).normalized;
		}

		float beamLength = m_rayDistance;
		
		//	update length, from max, to insert distance
		if (distance < m_definition.m_maxTracerLength && beamLength >= distance)
		{
			float factor = (beamLength/totalDistance);
			// Short shots shrink from the distance to 0 over the second half of travel.
			beamLength = (1.0f - ((factor - 0.5f) * 2.0f)) * distance;
		}
		else if (distance >= m_definition.m_maxTracerLength && beamLength >= distance)
		{
			beamLength = totalDistance - m_rayDistance;
		}
		if (beamLength > m_definition.m_maxTracerLength)
		{
			beamLength = m_definition.m_maxTracerLength;
		}
		transform.localScale = new Vector3(1, 1, beamLength);

		m_rayDistance += Time.deltaTime * m_definition.m_tracerSpeed;

		// The hit effect plays once, when the head reaches the destination.
		if (!m_playedVHit && m_rayDistance >= distance)
		{
			m_playedVHit = true;
			if(m_target != null)
			{
				m_target.DoWeaponVisualHit(m_definition, m_hitType, m_points, m_source, m_destination);
			}
		}

		//check if this is the end of the visual
		if (m_rayDistance >= totalDistance)
		{
			// Hides the beam by scaling it to zero and stops its particles.
			m_finished = true;
			transform.localScale = new Vector3(1, 1, 0);
			if (m_particleSystem != null)
			{
				m_particleSystem.Stop();
			}
			StartCoroutine(ReturnToPool());
		}
	}

	/// <summary>
	/// Removes the local player's target-ring arrow at once, then waits two seconds before
	/// returning the tracer to the pool keyed by m_visualTracer.
	/// </summary>
	public IEnumerator ReturnToPool()
	{
		if(m_source == Car.LocalPlayerCar && m_target != null)
		{
			m_target.TargetRing.GetComponent<TargetRingNewAnimations>().RemoveArrowObject();
		}
		yield return new WaitForSeconds(2.0f);
		Game.Instance.PooledDestroy(m_definition.m_visualTracer.gameObject, gameObject);
	}
}
