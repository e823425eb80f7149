using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Screen that shows the perk chosen on a perk button, before it is applied.
/// </summary>
public class UIApplyPerk : MonoBehaviour
{
	[SerializeField]
	private Text m_heading;
	[SerializeField]
	private Text m_description;
	[SerializeField]
	private Transform m_meshHolder;

	private Object m_shownMesh;

	public void SetUpScreen(PerkDefinition perkDef)
	{
		m_heading.text = ScriptLocalization.Get("Perks/" + perkDef.name);
		m_description.text = ScriptLocalization.Get("Perks/" + perkDef.m_displayDescription);

		// The mesh of the perk shown before is replaced by the new one.
		if (m_shownMesh != null)
		{
			Destroy(m_shownMesh);
		}
		m_shownMesh = Instantiate(perkDef.m_mesh, m_meshHolder, false);
	}
}
