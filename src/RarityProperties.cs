using UnityEngine;

/// <summary>
/// How a rarity grade is shown: its localisation term and colour.
/// </summary>
public class RarityProperties : ScriptableObject
{
	public string m_name;
	public Color m_color = Color.white;
}
