using UnityEngine;

/// <summary>
/// A club (team): its localisation term and button colour.
/// </summary>
public class TeamProperties : ScriptableObject
{
	public string m_teamName;
	public Color m_largeButtonColor = Color.white;
}
