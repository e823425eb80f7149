using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyMobile;

/// <summary>
/// Rewarded video ads through EasyMobile, one placement at a time (e.g. "Shop", "HeadStart"), with a
/// daily limit per placement. The interstitial settings come from title data.
/// </summary>
public class AdManager : MonoBehaviour
{
	public int ShopAdCoins { get; set; }
	public int MinLevelInterstitials { get; set; }
	public float TimeBetweenInterstitials { get; set; }
	public int GamesBetweenInterstitial { get; set; }

	// Placement -> most ads a day; a placement without a limit has none.
	private Dictionary<string, int> m_maxPerDay = new Dictionary<string, int>();
	// Placement -> ads watched on m_watchedDate.
	private Dictionary<string, int> m_watched = new Dictionary<string, int>();
	private Dictionary<string, string> m_watchedDate = new Dictionary<string, string>();
	// Placement -> the callback waiting for the ad being shown.
	private Dictionary<string, Action<bool>> m_pending = new Dictionary<string, Action<bool>>();

	private void Awake()
	{
		Advertising.RewardedAdCompleted += OnRewardedAdCompleted;
		Advertising.RewardedAdSkipped += OnRewardedAdSkipped;
	}

	private void OnDestroy()
	{
		Advertising.RewardedAdCompleted -= OnRewardedAdCompleted;
		Advertising.RewardedAdSkipped -= OnRewardedAdSkipped;
	}

	private static string Today
	{
		get { return DateTime.UtcNow.Date.ToString("yyyyMMdd"); }
	}

	public void SetMaxPerDay(string placement, int max)
	{
		m_maxPerDay[placement] = max;
	}

	/// <summary>
	/// The count (from the server) only applies when its date, yyyyMMdd, is today.
	/// </summary>
	public void SetAdsWatched(string placement, int count, string date)
	{
		if (date == Today)
		{
			m_watched[placement] = count;
			m_watchedDate[placement] = date;
		}
	}

	private int WatchedToday(string placement)
	{
		string date;
		if (m_watchedDate.TryGetValue(placement, out date) && date == Today)
		{
			return m_watched[placement];
		}
		return 0;
	}

	public bool IsRewardedAdAvailable(string placement)
	{
		int max;
		if (m_maxPerDay.TryGetValue(placement, out max) && WatchedToday(placement) >= max)
		{
			return false;
		}
		return Advertising.IsRewardedAdReady(placement);
	}

	/// <summary>
	/// Calls back true when the ad was watched to the end; false when it was skipped or none could
	/// be shown.
	/// </summary>
	public void ShowRewardedVideoAd(string placement, Action<bool> callback)
	{
		if (!IsRewardedAdAvailable(placement))
		{
			// Answered on the next frame, as a shown ad is, so callers get one order either way.
			StartCoroutine(AnswerNoAd(callback));
			return;
		}
		m_watched[placement] = WatchedToday(placement) + 1;
		m_watchedDate[placement] = Today;
		m_pending[placement] = callback;
		Advertising.ShowRewardedAd(placement);
	}

	private IEnumerator AnswerNoAd(Action<bool> callback)
	{
		yield return null;
		callback(false);
	}

	private void OnRewardedAdCompleted(string placement)
	{
		Finish(placement, true);
	}

	private void OnRewardedAdSkipped(string placement)
	{
		Finish(placement, false);
	}

	private void Finish(string placement, bool completed)
	{
		Action<bool> callback;
		if (m_pending.TryGetValue(placement, out callback))
		{
			m_pending.Remove(placement);
			callback(completed);
		}
	}
}
