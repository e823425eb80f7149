/*
 * Pulses the object's scale by sampling m_scale over a repeating cycle of m_time seconds.
 */
using UnityEngine;

public class UIHeartbeat : MonoBehaviour {

	[SerializeField]
	AnimationCurve m_scale;
	[SerializeField]
	float m_time;

	float timer;

	void Update () {
		transform.localScale = Vector3.one * m_scale.Evaluate(timer / m_time);
		timer += Time.deltaTime;
		if (timer > m_time) {
			timer = 0;
		}
	}
}
