using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Inventory tile for a textured item (decal or horn): a coloured frame, the item's picture and an
/// optional label.
/// </summary>
public class UIDecalInventoryItem : MonoBehaviour
{
	[SerializeField]
	private Image m_frontImage;
	[SerializeField]
	private Image m_backImage;
	[SerializeField]
	private RawImage m_picture;
	[SerializeField]
	private Text m_label;

	public EquipItemProperties m_item;

	/// <summary>
	/// The label shows the localised special string, and only on special tiles.
	/// </summary>
	public void SetUpButton(Color col, bool isSpecial, string specialString, Texture texture, EquipItemProperties item)
	{
		m_item = item;
		m_frontImage.color = col;
		// The back panel is the front colour at 60% brightness, as on the other inventory tiles.
		m_backImage.color = new Color(col.r * 0.6f, col.g * 0.6f, col.b * 0.6f, 1);
		m_picture.texture = texture;
		m_label.text = I2.Loc.ScriptLocalization.Get(specialString);
		m_label.gameObject.SetActive(isSpecial);
	}
}
