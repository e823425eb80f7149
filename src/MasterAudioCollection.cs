using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sounds picked by key in the inspector (e.g. a car's audio key, a currency id or an item group):
/// m_keys[i] plays m_sounds[i]. An unknown key plays nothing.
/// </summary>
[Serializable]
public class MasterAudioCollection
{
	[SerializeField] private List<string> m_keys = new List<string>();
	[SerializeField] private List<MasterAudioLink> m_sounds = new List<MasterAudioLink>();

	public void Play(string key)
	{
		int index = m_keys.IndexOf(key);
		if (index >= 0 && index < m_sounds.Count)
		{
			m_sounds[index].Play();
		}
	}
}
