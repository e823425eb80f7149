using System;
using UnityEngine;

/// <summary>
/// One unlock of the level rewards: the level it unlocks at, its description terms and model.
/// </summary>
[Serializable]
public class LevelRewardProperties
{
	public int m_unlocksAtLevel;
	public string m_description;
	public string m_preUnlockedDesc;
	public GameObject m_mesh;
}
