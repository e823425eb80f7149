/*
 * On enable, shows only the tutorial button while m_tutorialJoinTeam is not -1, and otherwise
 * shows the real and back buttons. Without Bootstrap, all three keep their current state.
 */
using UnityEngine;

public class UIGetTutorialCar : MonoBehaviour {

    [SerializeField]
    private GameObject m_realButton;
    [SerializeField]
    private GameObject m_tutorialButton;
    [SerializeField]
    private GameObject m_backButton;

	private void OnEnable() {
        if (Bootstrap.Instance == null) return;

        if(Bootstrap.Instance.m_tutorialJoinTeam != -1) {
            m_realButton.SetActive(false);
            m_tutorialButton.SetActive(true);
            m_backButton.SetActive(false);
        } else {
            m_realButton.SetActive(true);
            m_tutorialButton.SetActive(false);
            m_backButton.SetActive(true);
        }
    }
}
