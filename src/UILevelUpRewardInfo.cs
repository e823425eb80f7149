/*
 * Holds the references each reward entry clone exposes to UILevelUpReward.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpRewardInfo : MonoBehaviour {
    public Text m_text;
    public GameObject m_gemIcon;
    public GameObject m_coinIcon;
	public Transform m_3DObjectPlacement;
}
