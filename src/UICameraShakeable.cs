using UnityEngine;
using System.Collections;

/// <summary>
/// Menu camera (or any transform) that a ForceEffect shakes: the effect's rumble jitters it and
/// its push moves it along the push direction, both scaled by their curves and the intensity.
/// A new effect replaces the one that is playing.
/// </summary>
public class UICameraShakeable : MonoBehaviour
{
	//position the shake is applied around
	private Vector3 m_restPosition;
	private bool m_shaking;

	public void ApplyForceEffect(ForceEffect effect, float intensity = 1)
	{
		if (m_shaking)
		{
			StopAllCoroutines();
		}
		else
		{
			m_restPosition = transform.localPosition;
		}
		StartCoroutine(Shake(effect, intensity));
	}

	private IEnumerator Shake(ForceEffect effect, float intensity)
	{
		m_shaking = true;
		float rumbleTime = effect.m_hasRumbleCamera ? effect.m_rumbleTime : 0;
		float pushTime = effect.m_hasPushCamera && effect.m_hasPushLocation ? effect.m_pushTime : 0;
		float timer = 0;
		while (timer < rumbleTime || timer < pushTime)
		{
			Vector3 offset = Vector3.zero;
			if (timer < rumbleTime)
			{
				float strength = effect.m_intensityCurve.Evaluate(timer / rumbleTime) * intensity;
				offset += new Vector3(Random.Range(-1f, 1f) * effect.m_maxRumbleIntensity.x, Random.Range(-1f, 1f) * effect.m_maxRumbleIntensity.y, 0) * strength;
			}
			if (timer < pushTime)
			{
				offset += effect.m_pushDirection * effect.m_pushIntensity * effect.m_pushCurve.Evaluate(timer / pushTime) * intensity;
			}
			// The offset is in the transform's own axes, so a rumble is always across the view.
			transform.localPosition = m_restPosition + transform.localRotation * offset;
			timer += Time.deltaTime;
			yield return null;
		}
		transform.localPosition = m_restPosition;
		m_shaking = false;
	}

	private void OnDisable()
	{
		// Disabling stops the shake's coroutine, so the transform is put back here.
		if (m_shaking)
		{
			transform.localPosition = m_restPosition;
			m_shaking = false;
		}
	}
}
