/*
 * Runs once at start and hides platform-specific objects: the iOS list on iPhone players and the
 * Android list on Android.
 */
using UnityEngine;

public class UIPlatformDisabled : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_disabledForIOS;
    [SerializeField]
    private GameObject[] m_disabledForAndroid;

    private void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            foreach (GameObject disabled in m_disabledForIOS)
            {
                disabled.SetActive(false);
            }
        }

        // Application.platform reports the running player, so on any other platform, including the
        // Editor, neither list is hidden.
        if (Application.platform == RuntimePlatform.Android)
        {
            foreach (GameObject disabled in m_disabledForAndroid)
            {
                disabled.SetActive(false);
            }
        }
    }
}
