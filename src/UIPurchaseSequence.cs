using UnityEngine;

/// <summary>
/// Sequence that presents a bought part; holds the item that the unlocked-part screen shows and gives.
/// </summary>
public class UIPurchaseSequence : MonoBehaviour
{
	public EquipItemProperties m_itemToGive;
}
