/*
 * Builds a list of perk buttons for one category by cloning a template button, and shows how many
 * of those perks the player has found. The template is hidden in OnEnable, so only the clones are
 * visible. SetUpScreen destroys the previous clones and sets the localized heading and info text.
 * It then clones the template once for each perk in the inventory manager's list whose category
 * matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIPerkMenu : MonoBehaviour
{
    [SerializeField]
    private UIPerkButton m_perkButton;
    [SerializeField]
    private Text m_heading;
    [SerializeField]
    private string m_attackHeading;
    [SerializeField]
    private string m_bonusHeading;
    [SerializeField]
    private string m_generalHeading;
    [SerializeField]
    private string m_styleHeading;

    [Header("Info")]
    [SerializeField]
    private Text m_infoHeading;
    [SerializeField]
    private string m_attackInfo;
    [SerializeField]
    private string m_bonusInfo;
    [SerializeField]
    private string m_generalInfo;
    [SerializeField]
    private string m_styleInfo;
    [SerializeField]
    private Text m_progressText;

    /// <summary>
    /// Holds the clones made by the last SetUpScreen call; they are destroyed at the start of the
    /// next call so the buttons don't stack.
    /// </summary>
    private List<UIPerkButton> m_perkButtons = new List<UIPerkButton>();

    private void OnEnable()
    {
        m_perkButton.gameObject.SetActive(false);
    }

	public void SetUpScreen(string category)
    {
        foreach (UIPerkButton button in m_perkButtons)
        {
            Destroy(button.gameObject);
        }
        m_perkButtons.Clear();

        // A string other than these four leaves both texts as they were.
        switch (category)
        {
            case "Attack":
                m_heading.text = ScriptLocalization.Get(m_attackHeading);
                m_infoHeading.text = ScriptLocalization.Get(m_attackInfo);
                break;
            case "Bonus":
                m_heading.text = ScriptLocalization.Get(m_bonusHeading);
                m_infoHeading.text = ScriptLocalization.Get(m_bonusInfo);
                break;
            case "General":
                m_heading.text = ScriptLocalization.Get(m_generalHeading);
                m_infoHeading.text = ScriptLocalization.Get(m_generalInfo);
                break;
            case "Style":
                m_heading.text = ScriptLocalization.Get(m_styleHeading);
                m_infoHeading.text = ScriptLocalization.Get(m_styleInfo);
                break;
        }

        int found = 0;
        foreach (PerkDefinition perk in Bootstrap.Instance.InventoryManager.Perks)
        {
            // The match uses the enum's name, so category must be exactly that text, such as
            // "Attack".
            if (perk.m_category.ToString() == category)
            {
                // Clones share the template's parent, so they sit in the same layout.
                UIPerkButton button = Instantiate(m_perkButton, m_perkButton.transform.parent, false);
                button.SetUpButton(perk);
                button.gameObject.SetActive(true);
                m_perkButtons.Add(button);
                if (Bootstrap.Instance.PlayfabManager.HasFoundPerk(perk.name))
                {
                    found++;
                }
            }
        }
        // With 5 matching perks and 2 found this shows "2/5"; a category with no matches shows
        // "0/0".
        m_progressText.text = found + "/" + m_perkButtons.Count;
    }

}
