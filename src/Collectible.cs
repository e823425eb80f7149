using UnityEngine;

/// <summary>
/// A gem or token thrown out of a smash. It flies out along the smash direction with a bounce,
/// bobs where it lands, is drawn to the car it was freed for once that car comes within range,
/// and flashes and goes back to its pool when its life runs out.
/// </summary>
public class Collectible : MonoBehaviour
{
	[HideInInspector]
	public bool m_isForToken;

	/// <summary>
	/// Guid of the smashable that dropped this gem.
	/// </summary>
	[HideInInspector]
	public int m_smashableIndex = -1;

	[SerializeField]
	private float m_attractRange = 6.0f;

	[SerializeField]
	private float m_collectDistance = 0.5f;

	private Car m_car;
	private CollectibleProperties m_props;
	private GameObject m_prefab;
	private Vector3 m_startPosition;
	private Vector3 m_direction;
	private float m_distance;
	private float m_moveTime;
	private float m_aliveTime;
	private float m_bobSpeed;
	private float m_acceleration;
	private float m_speed;
	private float m_timer;
	private bool m_attracted;

	/// <summary>
	/// fastAttract uses the faster acceleration towards the car; prefab is the pool the
	/// collectible returns to.
	/// </summary>
	public void SetUpCollectible(Car car, Vector3 direction, CollectibleProperties props, bool fastAttract, GameObject prefab)
	{
		m_car = car;
		m_props = props;
		m_prefab = prefab;
		m_startPosition = transform.position;

		Vector3 flat = new Vector3(direction.x, 0.0f, direction.z);
		if (flat.sqrMagnitude < 0.0001f)
			flat = Vector3.forward;
		m_direction = Quaternion.AngleAxis(props.m_smashableAngleJitter.Random(), Vector3.up) * flat.normalized;

		m_distance = props.m_moveDistance.Random();
		m_moveTime = props.m_moveTime.Random();
		m_aliveTime = props.m_aliveTime.Random();
		m_bobSpeed = props.m_yBobSpeed.Random();
		m_acceleration = fastAttract ? props.m_fastAccelTowardsCar : props.m_accelerationTowardsCar;
		m_speed = 0.0f;
		m_timer = 0.0f;
		m_attracted = false;
		SetVisible(true);
	}

	void Update()
	{
		if (m_props == null)
			return;

		m_timer += Time.deltaTime;

		if (!m_attracted && m_car != null && m_timer >= m_props.m_excludeCarTime
			&& Vector3.Distance(transform.position, m_car.transform.position) <= m_attractRange)
		{
			m_attracted = true;
			SetVisible(true);
		}

		if (m_attracted)
		{
			if (m_car == null)
			{
				ReturnToPool();
				return;
			}

			m_speed += m_acceleration * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, m_car.transform.position, m_speed * Time.deltaTime);
			if (Vector3.Distance(transform.position, m_car.transform.position) <= m_collectDistance)
				Collect();
			return;
		}

		if (m_timer < m_moveTime)
		{
			float t = m_timer / m_moveTime;
			transform.position = m_startPosition + m_direction * (m_props.m_xMove.Evaluate(t) * m_distance)
				+ Vector3.up * (m_props.m_yBounce.Evaluate(t) * m_props.m_yBouncefactor);
		}
		else
		{
			Vector3 landed = m_startPosition + m_direction * (m_props.m_xMove.Evaluate(1.0f) * m_distance);
			float bob = m_props.m_yBob.Evaluate(Mathf.Repeat((m_timer - m_moveTime) * m_bobSpeed, 1.0f));
			transform.position = landed + Vector3.up * bob;
		}

		if (m_timer >= m_aliveTime)
		{
			ReturnToPool();
		}
		else if (m_props.m_flashTime > 0.0f && m_timer >= m_aliveTime - m_props.m_flashTime)
		{
			// Flashes m_numberOfFlashes times over the last m_flashTime seconds.
			float flash = (m_timer - (m_aliveTime - m_props.m_flashTime)) / m_props.m_flashTime * m_props.m_numberOfFlashes;
			SetVisible(Mathf.Repeat(flash, 1.0f) < 0.5f);
		}
	}

	/// <summary>
	/// A token goes to the car; a gem counts towards the local player's daily gems.
	/// </summary>
	private void Collect()
	{
		if (m_isForToken)
		{
			m_car.Tokens = m_car.Tokens + 1;
		}
		else if (m_car == Car.LocalPlayerCar)
		{
			Bootstrap.Instance.PlayfabManager.AddDailyGemCollected();
		}

		if (Game.Instance != null)
		{
			Game.Instance.TryPooledInstantiateSelfReturn(m_props.m_collectEffect, null, transform.position, Quaternion.identity);
			Game.Instance.TryPooledInstantiateSelfReturn(m_props.m_collectPlayOnCar, m_car.transform, m_car.transform.position, m_car.transform.rotation);
		}
		ReturnToPool();
	}

	private void ReturnToPool()
	{
		m_props = null;
		Game.Instance.PooledDestroy(m_prefab, gameObject);
	}

	private void SetVisible(bool visible)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
		{
			r.enabled = visible;
		}
	}
}
