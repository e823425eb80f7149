/*
 * Shows a warning while the Photon manager reports high latency, and drives its alpha along a
 * curve from the moment the latency began.
 */
using UnityEngine;

public class UIPoorConnection : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup m_canvasGroup;
    [SerializeField]
    private AnimationCurve m_animateAlpha;

    private float timer;

    private void Update()
    {
        if (Bootstrap.Instance != null && Bootstrap.Instance.PhotonManager.IsHighLatency)
        {
            timer += Time.deltaTime;
            m_canvasGroup.alpha = m_animateAlpha.Evaluate(timer);
            m_canvasGroup.gameObject.SetActive(true);
        }
        else
        {
            m_canvasGroup.alpha = 0;
            m_canvasGroup.gameObject.SetActive(false);
            // Resetting the timer makes the next high-latency period play the curve from its
            // start.
            timer = 0;
        }
    }
}
