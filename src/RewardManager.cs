/*
 * Holds per-match reward state for the result panel: reward definitions, a queue of rewards to
 * give, coin, gem and XP totals, the cars the player killed and the car that killed them.
 * AddCarKilled records kills only after the tutorial is done and grants an achievement from the
 * fifth kill on. Clear resets this state for the next match.
 */
using System.Collections.Generic;
using UnityEngine;

public class RewardManager : MonoBehaviour
{
	[Header("Rewards")]
	public RewardDefinition m_youKilledReward;
	public RewardDefinition m_killedByReward;
	public RewardDefinition m_pointsReward;
	public RewardDefinition m_rewardXP;

	public RewardList[] m_rewardListList;

	[HideInInspector]
	public List<RewardInstance> m_rewardsToGive = new List<RewardInstance>();

	public int CoinReward;
	public int GemReward;
	public int XPReward;
	public int XPPerKill;

	//for displaying in the result panel
	public List<CarInstanceDefinition> Killed = new List<CarInstanceDefinition>();
	private CarInstanceDefinition m_killer;
	public CarInstanceDefinition Killer
	{
		get { return m_killer; }
		set { m_killer = value; }
	}

	public void AddCarKilled(CarInstanceDefinition definition)
	{
		// Without a Bootstrap instance, the tutorial check is skipped and the kill is always
		// recorded.
		if (Bootstrap.Instance != null)
		{
			if (!Bootstrap.Instance.PlayfabManager.DoneTutorial)
				return;
		}
		Killed.Add(definition);
		// The check uses >=, so the achievement call is repeated on every kill after the fifth as
		// well.
		if (Killed.Count >= 5)
			Achievement.Give(Achievement.CAPABLE_CRUSHER);
	}

	public void Clear()
	{
		Killer = null;
		Killed.Clear();
		m_rewardsToGive.Clear();
		// Clear also resets the killer definition held on Bootstrap, so Bootstrap.Instance must
		// exist when it runs.
		Bootstrap.Instance.m_killerDefinition = null;
		CoinReward = GemReward = XPReward = 0;
	}
}
