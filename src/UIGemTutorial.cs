/*
 * Routes a play press. If the GemTutorial2 key is absent and HasCurrency("GM", 1) passes, it shows
 * the gem tutorial instead of joining and saves the key so later calls skip it. Otherwise it joins
 * a random room.
 */
using UnityEngine;

public class UIGemTutorial : MonoBehaviour
{
    [SerializeField]
    private UIBlockingMessageManager m_messages;
    [SerializeField]
    private UIStartGame m_startGame;

    public void Check() {
        if (Bootstrap.Instance != null) {
            if (!PlayerPrefs.HasKey("GemTutorial2") && Bootstrap.Instance.PlayfabManager.HasCurrency("GM", 1)) {
                m_messages.CreatePrefilledMessage(m_messages.m_gemTutorial);
                PlayerPrefs.SetInt("GemTutorial2", 1);
                PlayerPrefs.Save();
            } else {
                m_startGame.JoinRandomRoom();
            }
        } else {
            m_startGame.JoinRandomRoom();
        }
    }
}
