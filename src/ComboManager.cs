using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Smash combos: each combo asks for an amount of one kind of smash event (e.g. "smashable", a
/// prop type id, or "smashPoints") within a time window. Found combos are kept for the account and
/// stored on PlayFab as a comma list of combo names in the "Combo" user data.
/// </summary>
public class ComboManager : MonoBehaviour
{
	[Serializable]
	public class Combo
	{
		public string m_name;
		public string m_event;
		public int m_amount;
		public float m_window;
	}

	private class Hit
	{
		public float m_time;
		public int m_sourceId;
		public int m_amount;
	}

	[SerializeField]
	private List<Combo> m_combos = new List<Combo>();

	private static HashSet<string> s_found = new HashSet<string>();

	private Dictionary<string, List<Hit>> m_hits = new Dictionary<string, List<Hit>>();

	public static void Import(string data)
	{
		s_found.Clear();
		foreach (string name in data.Split(','))
		{
			if (name != string.Empty)
				s_found.Add(name);
		}
	}

	public static void DebugReset()
	{
		s_found.Clear();
		if (Bootstrap.Instance != null)
			Bootstrap.Instance.PlayfabManager.OnCombo(string.Empty);
	}

	/// <summary>
	/// Records amount of the event comboEvent from the object sourceId (its instance id; one object
	/// counts once per event within a window) and marks every combo it completes.
	/// </summary>
	public void AddCombo(string comboEvent, int sourceId, int amount)
	{
		float longestWindow = 0;
		foreach (Combo c in m_combos)
		{
			if (c.m_event == comboEvent)
				longestWindow = Mathf.Max(longestWindow, c.m_window);
		}

		List<Hit> hits;
		if (!m_hits.TryGetValue(comboEvent, out hits))
		{
			hits = new List<Hit>();
			m_hits.Add(comboEvent, hits);
		}
		hits.RemoveAll(h => h.m_time < Time.time - longestWindow);
		if (hits.Exists(h => h.m_sourceId == sourceId))
			return;
		hits.Add(new Hit { m_time = Time.time, m_sourceId = sourceId, m_amount = amount });

		bool foundNew = false;
		foreach (Combo c in m_combos)
		{
			if (c.m_event != comboEvent || s_found.Contains(c.m_name))
				continue;

			int total = 0;
			foreach (Hit h in hits)
			{
				if (h.m_time >= Time.time - c.m_window)
					total += h.m_amount;
			}
			if (total >= c.m_amount)
			{
				s_found.Add(c.m_name);
				foundNew = true;
			}
		}

		if (foundNew)
			Bootstrap.Instance.PlayfabManager.OnCombo(string.Join(",", s_found));
	}

	/// <summary>
	/// Every known combo, in list order, with whether it has been found.
	/// </summary>
	public Dictionary<string, bool> GetComboProgress()
	{
		Dictionary<string, bool> progress = new Dictionary<string, bool>();
		foreach (Combo c in m_combos)
			progress[c.m_name] = s_found.Contains(c.m_name);
		return progress;
	}
}
