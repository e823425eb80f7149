using UnityEngine;

/// <summary>
/// Destroys its object once it has lived for m_time seconds.
/// </summary>
public class SelfDestroy : MonoBehaviour
{
	[SerializeField]
	private float m_time = 2.0f;

	private float m_timer;

	void Update()
	{
		m_timer += Time.deltaTime;
		if (m_timer >= m_time)
		{
			Destroy(gameObject);
		}
	}
}
