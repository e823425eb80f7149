/*
 * Fills one perk card from a PerkDefinition and later hands that same definition to the apply-perk
 * screen. SetUpButton must run before SetUpNextScreen, because m_perkDef is assigned only in
 * SetUpButton.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIPerkButton : MonoBehaviour
{
    [SerializeField]
    private Text m_heading;
    [SerializeField]
    private Text m_description;
    [SerializeField]
    private Transform m_meshHolder;
    [SerializeField]
    private Image m_backingImage;
    [SerializeField]
    private GameObject m_shadowImage;
    [SerializeField]
    private UIApplyPerk m_applyPerk;
    [SerializeField]
    private Material m_scrolleablePinsMaterial;
    [SerializeField]
    private Button3D m_button;

    public PerkDefinition m_perkDef;

    public void SetUpButton(PerkDefinition perkDef)
    {
        m_perkDef = perkDef;
        // The heading key is built from the asset's name, but the description key comes from
        // m_displayDescription; both use the "Perks/" prefix.
        m_heading.text = ScriptLocalization.Get("Perks/" + perkDef.name);
        m_description.text = ScriptLocalization.Get("Perks/" + perkDef.m_displayDescription);
        // Passing false keeps the mesh's own local position, rotation and scale relative to the
        // holder.
        Instantiate(perkDef.m_mesh, m_meshHolder, false);
    }

    public void SetUpNextScreen()
    {
        // Passes the definition that SetUpButton stored on this button.
        m_applyPerk.SetUpScreen(m_perkDef);
    }
}
