using UnityEngine;

/// <summary>
/// The match camera rig: force effects shake the camera and push it along a direction and in field
/// of view, each effect running over its own time.
/// </summary>
public class GameCamera : MonoBehaviour
{
	[SerializeField]
	private Camera m_camera;

	/// <summary>
	/// Debug view shown instead of the normal one while overdraw is on.
	/// </summary>
	[SerializeField]
	private GameObject m_overdrawView;

	private Vector3 m_baseLocalPosition;
	private float m_baseFieldOfView;

	private GameCameraRumble m_rumble;
	private ForceEffect m_push;
	private float m_pushIntensity;
	private float m_pushTimer;

	public Camera Camera
	{
		get { return m_camera; }
	}

	void Awake()
	{
		if (m_camera == null)
			m_camera = GetComponentInChildren<Camera>();

		m_baseLocalPosition = m_camera.transform.localPosition;
		m_baseFieldOfView = m_camera.fieldOfView;
	}

	public void ApplyForceEffect(ForceEffect effect)
	{
		ApplyForceEffect(effect, 1.0f);
	}

	/// <summary>
	/// A running shake or push is only replaced by an effect of the same or higher priority.
	/// </summary>
	public void ApplyForceEffect(ForceEffect effect, float intensity)
	{
		if (effect == null)
			return;

		if (effect.m_hasRumbleCamera && (m_rumble == null || m_rumble.IsFinished || effect.m_priority >= m_rumble.Priority))
		{
			m_rumble = new GameCameraRumble(effect, intensity);
		}

		if (effect.m_hasPushCamera && (m_push == null || m_pushTimer >= m_push.m_pushTime || effect.m_priority >= m_push.m_priority))
		{
			m_push = effect;
			m_pushIntensity = intensity;
			m_pushTimer = 0.0f;
		}
	}

	public void ToggleOverdraw()
	{
		if (m_overdrawView != null)
			m_overdrawView.SetActive(!m_overdrawView.activeSelf);
	}

	void LateUpdate()
	{
		Vector3 offset = Vector3.zero;
		float fieldOfView = m_baseFieldOfView;

		if (m_rumble != null)
		{
			if (m_rumble.IsFinished)
			{
				m_rumble = null;
			}
			else
			{
				Vector2 shake = m_rumble.Step(Time.deltaTime);
				offset += new Vector3(shake.x, shake.y, 0.0f);
			}
		}

		if (m_push != null)
		{
			if (m_pushTimer >= m_push.m_pushTime)
			{
				m_push = null;
			}
			else
			{
				m_pushTimer += Time.deltaTime;
				float amount = m_push.m_pushCurve.Evaluate(Mathf.Clamp(m_pushTimer / m_push.m_pushTime, 0.0f, 1.0f)) * m_pushIntensity;
				if (m_push.m_hasPushLocation)
					offset += m_push.m_pushDirection * m_push.m_pushIntensity * amount;
				if (m_push.m_hasPushFOV)
					fieldOfView += m_push.m_pushFOVOffset * amount;
			}
		}

		m_camera.transform.localPosition = m_baseLocalPosition + offset;
		m_camera.fieldOfView = fieldOfView;
	}
}
