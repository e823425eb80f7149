using UnityEngine;

/// <summary>
/// One camera shake from a force effect: its curve scales the effect's maximum offset over the
/// rumble time.
/// </summary>
public class GameCameraRumble
{
	/// <summary>
	/// Random jumps to a new offset every frame; Wave sways smoothly at the effect's frequency.
	/// </summary>
	public enum RumbleType
	{
		Random,
		Wave
	}

	private ForceEffect m_effect;
	private float m_intensity;
	private float m_timer;

	public GameCameraRumble(ForceEffect effect, float intensity)
	{
		m_effect = effect;
		m_intensity = intensity;
	}

	public int Priority
	{
		get { return m_effect.m_priority; }
	}

	public bool IsFinished
	{
		get { return m_timer >= m_effect.m_rumbleTime; }
	}

	/// <summary>
	/// Advances the shake and returns this frame's offset.
	/// </summary>
	public Vector2 Step(float deltaTime)
	{
		m_timer += deltaTime;
		float t = m_effect.m_rumbleTime > 0.0f ? Mathf.Clamp(m_timer / m_effect.m_rumbleTime, 0.0f, 1.0f) : 1.0f;
		float amount = m_effect.m_intensityCurve.Evaluate(t) * m_intensity;

		Vector2 shake;
		if (m_effect.m_rumbleType == RumbleType.Wave)
		{
			float phase = m_timer * m_effect.m_perlinFrequency * 2.0f * Mathf.PI;
			shake = new Vector2(Mathf.Sin(phase), Mathf.Cos(phase * 1.3f));
		}
		else
		{
			shake = new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		}

		return new Vector2(shake.x * m_effect.m_maxRumbleIntensity.x, shake.y * m_effect.m_maxRumbleIntensity.y) * amount;
	}
}
