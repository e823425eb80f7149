/*
 * Sets up one inventory slot and equips from it. SetUpButton stores the item, tints the two
 * images, shows its mesh and localised label, uses the locked material when the item isn't owned,
 * and shows the new sticker only for owned new items. EquipItem either clears the item's group or
 * equips the item, then plays a sound chosen by group.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryItemButton : MonoBehaviour {

	[SerializeField]
	Text m_rarityText;

	[SerializeField]
	Image m_frontImage;
	[SerializeField]
	Image m_backImage;
	[SerializeField]
	MeshFilter m_mesh;
	[SerializeField]
	MeshRenderer m_meshRenderer;

	[SerializeField]
	GameObject m_newSticker;
	[SerializeField]
	Material m_lockedMaterial;
	[SerializeField]
	GameObject m_warning;

	[SerializeField]
	EquipItemProperties m_unequipItem;

	[SerializeField, MasterAudioBusGroup(new string[] { "Menu" })]
	MasterAudioCollection m_equipAudioLink;

	[Header("Error Message")]
	[SerializeField]
	UIBlockingMessageManager m_messageManager;

	public EquipItemProperties m_item;
	
	public void SetUpButton(Color col, bool isSpecial, string specialString, Mesh mesh, EquipItemProperties item) {
		m_item = item;
		m_frontImage.color = col;
		// The back image uses the same colour at 60% brightness, always opaque, e.g. (1, 0.5, 0)
		// becomes (0.6, 0.3, 0).
		m_backImage.color = new Color(col.r * 0.6f, col.g * 0.6f, col.b * 0.6f, 1);
		m_mesh.sharedMesh = mesh;
		m_rarityText.text = I2.Loc.ScriptLocalization.Get(specialString);

		if (!Bootstrap.Instance.InventoryManager.HasItem(item)) {
			// Owned items keep whatever material the renderer already has.
			m_meshRenderer.sharedMaterial = m_lockedMaterial;
		}

		if (Bootstrap.Instance.InventoryManager.IsNew(item) && Bootstrap.Instance.InventoryManager.HasItem(item)) {
			m_newSticker.SetActive(true);
		} else {
			m_newSticker.SetActive(false);
		}

		m_warning.SetActive(false);
	}

	public void EquipItem() {
		// Choosing the configured unequip entry clears the whole group instead of equipping
		// anything.
		if (m_item == m_unequipItem) {
			Bootstrap.Instance.InventoryManager.UnequipItem(m_item.m_group);
		} else {
			Bootstrap.Instance.InventoryManager.EquipItem(m_item);
			m_newSticker.SetActive(false);
		}

		// The sound is selected by the group's name.
		m_equipAudioLink.Play(m_item.m_group.ToString());
	}
}
