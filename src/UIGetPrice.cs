using UnityEngine;

/// <summary>
/// Price of a catalogue item. ItemID names are the catalogue item ids of the car chests, one per
/// shop category, cheapest first.
/// </summary>
public class UIGetPrice : MonoBehaviour
{
	public enum ItemID
	{
		CHESTCAR1V3,
		CHESTCAR2V3,
		CHESTCAR3V3,
		CHESTCAR4V3,
	}
}
