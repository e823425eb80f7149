/*
 * Flies one visual projectile toward a target car or a fixed point, plays the hit or miss effects
 * when it arrives, and then returns itself to the pool. Setup stores the shot data, and Reset (run
 * on enable and on pooled instantiation) rearms the rocket. Update waits out any delay and then
 * calls DoFireVisual, which may add a detour point around walls. After that it moves the rocket
 * each frame at a curve-driven speed with a sideways wobble, first to the detour and then to the
 * destination. Arrival in Update and a trigger contact in OnTriggerEnter both go through
 * VisualDestroy, whose m_reachedDestination flag lets only the first of them take effect.
 */
using UnityEngine;

public class WeaponRocket : MonoBehaviour
{
	/// <summary>
	/// Keeps the target's position at this moment in m_hitLocation, so Update still has a
	/// destination if the target later becomes null. With a null target, the hit location is
	/// Vector3.zero and m_offset alone is the world destination. The random m_wobbleOffset gives
	/// each rocket its own phase in the sine wobble.
	/// </summary>
	public void Setup(WeaponProperties definition, Car target, Car source, Vector3 offset, WeaponInstance.HitType hitType, int points, Transform fireParent)
	{
		m_definition = definition;
		m_target = target;
		m_timeLive = 0.0f;
		m_fireParent = fireParent;
		if (target != null)
		{
			m_hitLocation = target.transform.position;
		}
		else
		{
			m_hitLocation = Vector3.zero;
		}
		m_source = source;
		m_offset = offset;
		m_hitType = hitType;
		m_points = points;
		m_wobbleOffset = Random.Range(0.0f, 360.0f);
	}

	/// <summary>
	/// Like OnEnable, this hook rearms the rocket through Reset, so a reused instance starts fresh
	/// whichever one runs.
	/// </summary>
	void OnFastInstantiate()
	{
		Reset();
	}

	void OnEnable()
	{
		Reset();
	}

	/// <summary>
	/// Undoes what VisualDestroy switched off and clears the timers and detour state. It does not
	/// touch m_locked or any value stored by Setup.
	/// </summary>
	public void Reset()
	{
		m_reachedDestination = false;
		m_hasIntermediatePosition = false;
		m_timeLive = 0.0f;
		m_delay = 0.0f;
		if (m_rocketMesh != null)
		{
			m_rocketMesh.enabled = true;
		}
		if (m_rocketParticles != null)
		{
			m_rocketParticles.Play();
		}
	}

	/// <summary>
	/// Reset zeroes the delay, so this must be called after the rocket is enabled. When Update
	/// counts it down past zero, the fire effects play.
	/// </summary>
	public void SetDelay(float time)
	{
		m_delay = time;
	}

	/// <summary>
	/// Only for a shot meant to hit, casts from the source's body collider against the walls layer.
	/// If that ray is blocked, it tries directions rotated about world up by +10°, −10°, +20° and
	/// so on up to ±50°, and takes the first clear one. The detour point goes halfway along that
	/// ray at the origin's height: for a target 20 units away, it sits 10 units out.
	/// </summary>
	public void DoFireVisual()
	{
		if (m_hitType != WeaponInstance.HitType.Miss && m_target != null)
		{
			RaycastHit hit;
			Ray ray = new Ray(m_source.BodyMeshColliderHome.transform.position, (m_target.transform.position - transform.position).normalized);
			if (Physics.Raycast(ray, out hit, Vector3.Distance(m_target.transform.position, transform.position), 1 << Layers.Walls))
			{
				for (int step = 0; step < 5; step++)
				{
					ray.direction = Quaternion.AngleAxis((step + 1) * 10.0f, Vector3.up) * (m_target.BodyMeshColliderHome.position - ray.origin).normalized;
					if (!Physics.Raycast(ray, out hit, Vector3.Distance(m_target.transform.position, transform.position), 1 << Layers.Walls))
					{
						Vector3 center = ray.origin + (Vector3.Distance(m_target.transform.position, transform.position) * 0.5f) * ray.direction;
						SetIntermediatePosition(new Vector3(center.x, ray.origin.y, center.z));
						break;
					}
					ray.direction = Quaternion.AngleAxis((step + 1) * -10.0f, Vector3.up) * (m_target.BodyMeshColliderHome.position - ray.origin).normalized;
					if (!Physics.Raycast(ray, out hit, Vector3.Distance(m_target.transform.position, transform.position), 1 << Layers.Walls))
					{
						Vector3 center = ray.origin + (Vector3.Distance(m_target.transform.position, transform.position) * 0.5f) * ray.direction;
						SetIntermediatePosition(new Vector3(center.x, ray.origin.y, center.z));
						break;
					}
				}
			}
		}
		if (m_definition.m_fireVisual != null)
		{
			Game.Instance.TryPooledInstantiateSelfReturn(m_definition.m_fireVisual, m_fireParent, transform.position, m_definition.m_fireVisual.rotation * transform.rotation);
		}
		m_definition.m_fireAudioLink.Play(transform, false);
	}

	/// <summary>
	/// Saves the current offset in m_finalDestination and treats the detour as a world position.
	/// Update restores the saved offset when the rocket reaches the detour.
	/// </summary>
	public void SetIntermediatePosition(Vector3 position)
	{
		m_hasIntermediatePosition = true;
		m_finalDestination = m_offset;
		m_offset = position;
	}

	/// <summary>
	/// Freezes the rocket: Update returns early and every child particle system pauses. Nothing in
	/// this class clears m_locked again.
	/// </summary>
	public void Lock()
	{
		m_locked = true;
		foreach(var ps in transform.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Pause();
		}
	}

	/// <summary>
	/// Walls, AI walls and ground layers end the rocket only when the shot is a miss. A hit ends
	/// only on a collider tagged Player whose root matches the target's root.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == Tags.Walls || other.tag == Tags.AIWalls || other.gameObject.layer == Layers.Ground || other.gameObject.layer == Layers.HigherGround)
		{
			if (m_hitType == WeaponInstance.HitType.Miss)
			{
				// A false result means the rocket has already ended, so the effects are not
				// repeated.
				if (!VisualDestroy())
				{
					return;
				}
				var explosion = m_definition.m_missExplosion;
				if (other.tag == Tags.Walls || other.tag == Tags.AIWalls)
				{
					explosion = m_definition.m_missExplosionWall;
				}
				if (explosion != null)
				{
					RaycastHit hit;
					Vector3 normal = Vector3.forward;
					Vector3 pos = transform.position;
					int mask = (1 << Layers.Ground) | (1 << Layers.HigherGround) | (1 << Layers.Walls);
					// Casts from one unit behind the rocket, up to 10 units forward, to find the
					// surface point and normal. If nothing is hit, the rocket's position and a
					// forward normal are used.
					if (Physics.Raycast(transform.position - transform.forward, transform.forward, out hit, 10, mask))
					{
						normal = hit.normal;
						pos = hit.point;
					}
					// Pulls the effect back 0.1 along forward and turns its up axis onto the
					// surface normal, then applies an extra 270° about X.
					Game.Instance.TryPooledInstantiateSelfReturn(explosion, null, pos - transform.forward * 0.1f, Quaternion.FromToRotation(Vector3.up, normal) * Quaternion.Euler(270, 0, 0));
				}
				PlayGlobalMissEffect();
				m_definition.m_hitTargetAudioLink.Play(transform, false);
				return;
			}
		}
		if (m_target != null)
		{
			if (other.tag == Tags.Player && other.transform.root == m_target.transform.root)
			{
				if (m_hitType != WeaponInstance.HitType.Miss)
				{
					if (VisualDestroy())
					{
						m_target.DoWeaponVisualHit(m_definition, m_hitType, m_points, m_source, transform.position);
					}
				}
			}
		}
	}

	/// <summary>
	/// Ends the rocket at most once. It unregisters the rocket from the target, hides the mesh,
	/// stops the trail and schedules ReturnToPool for two seconds later. The return value tells
	/// callers whether this call was the one that ended it.
	/// </summary>
	public bool VisualDestroy()
	{
		if (m_reachedDestination)
		{
			return false;
		}

		if (m_source == Car.LocalPlayerCar && m_target != null)
		{
			m_target.TargetRing.GetComponent<TargetRingNewAnimations>().RemoveArrowObject();
		}
		if (m_target != null)
		{
			m_target.RemoveRocket(this);
		}
		m_reachedDestination = true;
		if (m_rocketMesh != null)
		{
			m_rocketMesh.enabled = false;
		}
		if (m_rocketParticles != null)
		{
			m_rocketParticles.Stop();
		}
		StopAllCoroutines();
		Invoke("ReturnToPool", 2.0f);
		return true;
	}
	void Update()
	{
		// A deltaTime of zero means the game is paused, so the rocket does nothing that frame.
		if (m_reachedDestination || Time.deltaTime == 0.0f || m_locked)
		{
			return;
		}

		// While the delay runs, the rocket stays where it is, still parented. The fire effects
		// play on the frame the delay expires, and movement starts on the next frame.
		if (m_delay > 0)
		{
			m_delay -= Time.deltaTime;
			if (m_delay <= 0)
			{
				if (m_definition.m_fireForceEffectIndividual != null && m_target != null)
				{
					m_source.ApplyForceEffect(m_definition.m_fireForceEffectIndividual, m_source.HitDirectionVectorFrom(m_target));
				}
				if (m_source == Car.LocalPlayerCar)
				{
					Game.Instance.Camera.ApplyForceEffect(m_definition.m_fireForceEffectIndividual);
				}
				DoFireVisual();
			}
			return;
		}
		
		// Detaches from the parent while keeping the world position, so the launcher no longer
		// carries the rocket.
		if (transform.parent != null)
		{
			transform.SetParent(null, true);
		}

		//if target is gone, head to hit location
		Vector3 dest = Vector3.zero;
		// Picks the destination. A detour is a world point. With no target, the offset is added to
		// the saved hit location. Otherwise TransformVector turns the offset by the target's
		// rotation and scale, so the destination moves with the target.
		if (m_hasIntermediatePosition)
		{
			dest = m_offset;
		}
		else
		{
			if (m_target == null)
			{
				dest = m_hitLocation + m_offset;
			}
			else
			{
				dest = m_target.transform.position + m_target.transform.TransformVector(m_offset);
			}
		}

		//work out speed based accoring to max speed and speed curve
		float speed = 0f;
		// For example, with a max speed of 20 and a speed-up time of 0.5, at 0.25 s the speed is
		// 20 × curve(0.5). m_timeLive grows only after this, so the first moving frame evaluates
		// the curve at 0.
		if (m_timeLive < m_definition.m_projectileSpeedUpTime)
		{
			speed = m_definition.m_projectileMaxSpeed *
				m_definition.m_projectileSpeedCurve.Evaluate(m_timeLive / m_definition.m_projectileSpeedUpTime);
		}
		else
		{
			speed = m_definition.m_projectileMaxSpeed;
		}
		m_timeLive += Time.deltaTime;

		//add wobble to projectile
		Vector3 wobbleVector = transform.right;
		// The wobble follows local right and is scaled by amplitude and speed, but not by
		// deltaTime. localPosition equals the world position here because the rocket has no
		// parent.
		wobbleVector *= Mathf.Sin((m_timeLive * m_wobbleFrequency) + m_wobbleOffset) * m_wobbleAmplitude * speed;
		transform.localPosition += wobbleVector;

		//move towards destination
		transform.position = Vector3.MoveTowards(transform.position, dest, speed * Time.deltaTime);

		//check if we've reached the end of the journey
		if (Vector3.Distance(transform.position, dest) < 0.01f)
		{
			// A distance under 0.01 counts as arrival. Reaching a detour only restores the saved
			// offset, and the flight goes on.
			if (m_hasIntermediatePosition)
			{
				m_hasIntermediatePosition = false;
				m_offset = m_finalDestination;
			}
			else
			{
				// With a target, the hit visual plays at dest. With no target, a miss spawns the
				// miss explosion at m_offset, and the hit audio plays for any hit type.
				bool destroyed = VisualDestroy();
				//do a visual hit of the weapon if we have a target, don't do anything for a miss
				if (m_target != null)
				{
					if (destroyed)
					{
						m_target.DoWeaponVisualHit(m_definition, m_hitType, m_points, m_source, dest);
					}
				}
				else 
				{
					if (m_hitType == WeaponInstance.HitType.Miss)
					{
						if (m_definition.m_missExplosion != null)
						{
							Game.Instance.TryPooledInstantiateSelfReturn(m_definition.m_missExplosion, null, m_offset, m_definition.m_missExplosion.rotation);
						}
						PlayGlobalMissEffect();
					}
					m_definition.m_hitTargetAudioLink.Play(transform, false);
				}
			}
		}
		else
		{
			//look at destination
			transform.rotation = Quaternion.LookRotation((dest - transform.position).normalized);
		}
	}

	/// <summary>
	/// Asks the local player's car how strongly to shake the camera for a miss at m_offset. A
	/// result of zero applies nothing. Car.LocalPlayerCar must not be null.
	/// </summary>
	private void PlayGlobalMissEffect()
	{
		if (m_definition.m_cameraMissGlobalEffect != null)
		{
			float intensity = Car.LocalPlayerCar.GetGlobalEffectIntensity(m_offset, m_definition);
			if (intensity != 0.0f)
			{
				Game.Instance.Camera.ApplyForceEffect(m_definition.m_cameraMissGlobalEffect, intensity);
			}
		}
	}

	/// <summary>
	/// Invoked by name from VisualDestroy. It returns the rocket to the pool keyed by the
	/// definition's projectile prefab.
	/// </summary>
	private void ReturnToPool()
	{
		Game.Instance.PooledDestroy(m_definition.m_projectilePrefab.gameObject, gameObject);
	}

	[SerializeField]
	private MeshRenderer m_rocketMesh;
	[SerializeField]
	private ParticleSystem m_rocketParticles;
	[SerializeField]
	private float m_wobbleAmplitude;
	[SerializeField]
	private float m_wobbleFrequency;
	private bool m_locked;

	private float m_wobbleOffset;
	private bool m_reachedDestination;
	private float m_timeLive;
	private float m_delay;
	/// <summary>
	/// True from the moment a detour is set until the rocket reaches it.
	/// </summary>
	private bool m_hasIntermediatePosition;
	private Vector3 m_finalDestination;

	private Car m_target;
	private Car m_source;

	private Vector3 m_hitLocation = Vector3.zero; // target position at setup, used once the target is gone
	/// <summary>
	/// What this holds depends on state: an offset in the target's local space, a world offset from
	/// m_hitLocation, or the detour's world point.
	/// </summary>
	private Vector3 m_offset = Vector3.zero;

	private WeaponProperties m_definition;
	private WeaponInstance.HitType m_hitType; // save for when visual charge vs damage applied
	private int m_points;
	private Transform m_fireParent;
}
