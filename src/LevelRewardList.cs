using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The major unlocks granted on reaching XP levels.
/// </summary>
public class LevelRewardList : ScriptableObject
{
	public List<LevelRewardProperties> m_majorUnlocks = new List<LevelRewardProperties>();
}
