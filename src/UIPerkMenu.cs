using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Perk category screen; keeps the spawned perk buttons in m_perkButtons.
/// </summary>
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

    private List<UIPerkButton> m_perkButtons = new List<UIPerkButton>();

    private void OnEnable()
    {
    }

	/// <summary>
	/// Takes a category name selecting which heading and info strings apply.
	/// </summary>
	public void SetUpScreen(string category)
    {
    }

}
