// Stand-in for EasyMobile's Advertising (ad networks, a device service): rewarded ads per
// placement. No ad is ready unless a test calls MakeRewardedAdReady, which also says whether the
// player will watch it to the end (completed) or skip it. Showing a ready ad uses it up and
// reports the outcome on the next frame, when the ad would close.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
	public static class Advertising
	{
		public static event Action<string> RewardedAdCompleted;
		public static event Action<string> RewardedAdSkipped;

		// Placement -> whether the ready ad will be completed (true) or skipped (false).
		private static readonly Dictionary<string, bool> s_readyAds = new Dictionary<string, bool>();

		public static void MakeRewardedAdReady(string placement, bool willComplete)
		{
			s_readyAds[placement] = willComplete;
		}

		public static bool IsRewardedAdReady(string placement)
		{
			return s_readyAds.ContainsKey(placement);
		}

		public static void ShowRewardedAd(string placement)
		{
			bool willComplete;
			if (!s_readyAds.TryGetValue(placement, out willComplete))
			{
				Debug.Log("Advertising --> no rewarded ad ready for " + placement);
				return;
			}
			s_readyAds.Remove(placement);
			EngineHost.Later(() =>
			{
				Action<string> handler = willComplete ? RewardedAdCompleted : RewardedAdSkipped;
				if (handler != null)
				{
					handler(placement);
				}
			});
		}
	}
}
