using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A make and model of car: its rarity, shop category, drop weighting, points and the choices of
/// body and components that a car of this model can roll.
/// </summary>
public class CarMakeAndModel : ScriptableObject
{
	public enum ShopCategory
	{
		COMMON,
		RARE,
		SPECIAL,
		LEGENDARY
	}

	[Serializable]
	public class BodyData
	{
		public InventoryManager.ComponentRarity m_rarity;
	}

	[Serializable]
	public class ComponentOption
	{
		public InventoryManager.ComponentRarity m_rarity;
	}

	/// <summary>
	/// The options for one component slot; a car stores the index of its pick, or -1 for none.
	/// </summary>
	[Serializable]
	public class ComponentList
	{
		public List<ComponentOption> m_components = new List<ComponentOption>();
	}

	public string m_localisationName;
	public Sprite m_brandLogo;
	public string m_audioKey;

	[Header("Rarity")]
	public InventoryManager.ComponentRarity m_rarity;
	public ShopCategory m_shopCategory;
	public int m_points;
	public int m_weighting = 1;
	public bool m_allowCommon = true;
	public bool m_allowSpecial;
	public bool m_allowRare;
	public bool m_allowLegendary;
	public bool m_ignoreAndDontUpload;

	[Header("Parts")]
	public List<BodyData> m_bodyData = new List<BodyData>();
	public List<ComponentList> m_components = new List<ComponentList>();
}
