/*
 * Rebuilds the perk rows on every enable, one row per perk in the inventory manager. Found perks
 * get a clone of the filled template and the rest a clone of the empty one. Old clones are
 * destroyed and both templates hidden first, so enabling again doesn't duplicate rows. It then
 * writes a localized found/total heading and stores the fraction found in m_completionRatio.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIPerksUnlocked : MonoBehaviour {

    [SerializeField]
    private GameObject m_fullPerk;
    [SerializeField]
    private GameObject m_emptyPerk;
    [SerializeField]
    private Text m_heading;

    public float m_completionRatio;

    private List<GameObject> m_perks = new List<GameObject>();

    private void OnEnable()
    {
        m_fullPerk.SetActive(false);
        m_emptyPerk.SetActive(false);
        foreach (GameObject perk in m_perks)
        {
            Destroy(perk);
        }
        m_perks.Clear();

        int found = 0;

        // Returning here leaves no rows, and the heading and ratio keep their earlier values.
        if (Bootstrap.Instance == null)
        {
            return;
        }
        

        foreach (PerkDefinition perk in Bootstrap.Instance.InventoryManager.Perks)
        {
            if (Bootstrap.Instance.PlayfabManager.HasFoundPerk(perk.name))
            {
                GameObject newPerk = Instantiate(m_fullPerk, m_fullPerk.transform.parent, false);
                newPerk.GetComponentInChildren<Text>(true).text = I2.Loc.ScriptLocalization.Get("Perks/" + perk.m_displayDescription);
                newPerk.SetActive(true);
                m_perks.Add(newPerk);
                found++;
            }
            else
            {
                GameObject newPerk = Instantiate(m_emptyPerk, m_emptyPerk.transform.parent, false);
                newPerk.GetComponentInChildren<Text>(true).text = I2.Loc.ScriptLocalization.Get("Perks/" + perk.m_displayDescription);
                newPerk.SetActive(true);
                m_perks.Add(newPerk);
            }
        }

        m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Perks Unlocked Count"), found.ToString(), Bootstrap.Instance.InventoryManager.Perks.Count.ToString());
        // With 3 of 12 perks found this is 0.25; with zero perks the float division gives NaN
        // instead of throwing.
        m_completionRatio = (float)found / (float)Bootstrap.Instance.InventoryManager.Perks.Count;
    }
}
