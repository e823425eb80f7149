using UnityEngine;

/// <summary>
/// Holds one particle system per surface key (the object's name, e.g. a ground tag) and plays only
/// the one whose key is set.
/// </summary>
public class ParticleSwapKey : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem[] m_particleSystems;

	private string m_key;

	public void SetKey(string key)
	{
		if (key == m_key)
			return;

		m_key = key;
		foreach (ParticleSystem ps in m_particleSystems)
		{
			if (ps.gameObject.name == key)
				ps.Play();
			else
				ps.Stop();
		}
	}

	public void Stop()
	{
		m_key = null;
		foreach (ParticleSystem ps in m_particleSystems)
		{
			ps.Stop();
		}
	}
}
