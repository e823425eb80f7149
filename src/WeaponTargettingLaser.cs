/*
 * Each call grows a targeting laser's length (local z) toward the source-to-target distance,
 * capped at m_maxDistance, and widens it along x over m_extendTime.
 */
using UnityEngine;

public class WeaponTargettingLaser : MonoBehaviour 
{
	[SerializeField]
	private float m_maxDistance;
	[SerializeField]
	private float m_maxX;
	[SerializeField]
	private AnimationCurve m_extendCurve;
	[SerializeField]
	private AnimationCurve m_xCurve;
	[SerializeField]
	private float m_extendTime;

	private float m_xTimer;
	
	/// <summary>
	/// With no target or no permission to fire, the target length is 0. That resets the width timer
	/// and collapses the laser at once, because shrinking is never eased.
	/// </summary>
	public void UpdateLength(Car source, Car target, bool canFire)
	{
		float z = transform.localScale.z;
		float targetLength = 0;
		if (target != null && canFire)
		{
			targetLength = Mathf.Min(m_maxDistance, Vector3.Distance(source.transform.position, target.transform.position));
		}

		if (targetLength == 0)
		{
			m_xTimer = 0;
		}
		else
		{
			if (targetLength > 0 && m_xTimer < m_extendTime)
			{
				m_xTimer += Time.deltaTime;
				m_xTimer = Mathf.Min(m_xTimer, m_extendTime);
			}
		}

		// Scale length
		if (z < targetLength)
		{
			// Looks up the curve time that matches the current length and advances it by
			// deltaTime. With a linear curve, max 10, extend time 0.5 and z at 5, the time goes
			// from 0.5 to 0.532, giving 5.32.
			float time = MathExtensions.AnimCurveBinSearch(m_extendCurve, false, z / m_maxDistance, 0.05f);
			time = (time * m_extendTime);
			time += Time.deltaTime;
			time /= m_extendTime;
			time = Mathf.Min(time, 1);

			float newZ = m_extendCurve.Evaluate(time) * m_maxDistance;

			if (newZ > targetLength)
			{
				newZ = targetLength;
			}

			transform.localScale = new Vector3(m_xCurve.Evaluate(m_xTimer / m_extendTime) * m_maxX, 1 , newZ);
		}
		else
		{
			transform.localScale = new Vector3(m_xCurve.Evaluate(m_xTimer / m_extendTime) * m_maxX, 1 , targetLength);
		}
	}
}
