using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A perk a car can carry: its category, description term, pin model and the values it changes.
/// </summary>
public class PerkDefinition : ScriptableObject
{
	public enum Category
	{
		Attack,
		Bonus,
		General,
		Style
	}

	/// <summary>
	/// One value the perk changes: m_value for m_key on what m_applyTo names.
	/// </summary>
	[Serializable]
	public class PerkItem
	{
		public enum ApplyTo
		{
			Smashables
		}

		public ApplyTo m_applyTo;
		public string m_key;
		public int m_value;
	}

	public Category m_category;
	public string m_displayDescription;
	public GameObject m_mesh;
	public List<PerkItem> m_perkItems = new List<PerkItem>();
}
