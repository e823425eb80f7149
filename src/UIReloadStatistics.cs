/*
 * Shows a spinner while PlayFab statistics reload, then shows the ready objects and the overall
 * panel when the callback runs. The callback does this whether success is true or false.
 */
using UnityEngine;

public class UIReloadStatistics : MonoBehaviour {

    [SerializeField]
    private GameObject[] m_readyObjects;
    [SerializeField]
    private GameObject m_loadingSpinner;
    [SerializeField]
    private GameObject m_overall;

    private void OnEnable()
    {
        foreach (GameObject obj in m_readyObjects)
        {
            obj.SetActive(false);
        }

        m_loadingSpinner.SetActive(true);
        m_overall.SetActive(false);

        // Without a Bootstrap no request is made, so the spinner stays on.
        if (Bootstrap.Instance != null)
        {
            Bootstrap.Instance.PlayfabManager.UpdateStatistics(LoadedStatistics);
        }
    }

    private void LoadedStatistics (bool success)
    {
        foreach (GameObject obj in m_readyObjects)
        {
            // Unity's null check is also true for destroyed objects; hitting one returns early and
            // leaves the spinner showing.
            if (obj == null)
            {
                return;
            }
            obj.SetActive(true);
        }

        m_loadingSpinner.SetActive(false);
        m_overall.SetActive(true);
    }
}
