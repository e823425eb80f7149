using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// An item that can be equipped on a car: a wheel, aerial, decal or horn.
/// </summary>
public class EquipItemProperties : ScriptableObject
{
	public InventoryManager.ItemGroup m_group;
	public InventoryManager.Rarity m_rarity;
	public bool m_unlockable;
	public Mesh m_mesh;
	public Texture m_texture;
	public Transform m_wheelParticles;

	/// <summary>
	/// The catalogue entry for this item: its asset name as the id, group and rarity as custom data.
	/// </summary>
	public CatalogItem ToPlayfabCatalogItem()
	{
		var item = new CatalogItem();
		item.ItemId = name;
		item.CustomData = "{\"Group\": \"" + m_group + "\", \"Rarity\": \"" + m_rarity + "\"}";
		return item;
	}
}
