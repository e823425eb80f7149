/*
 * Pulses a message by sampling one alpha curve each frame for both its text and its backing image.
 * Show arms the pulse and starts a coroutine; each cycle then starts a fresh coroutine while the
 * showing flag holds, either indefinitely or for a limited number of extra cycles. Hide and
 * StopMessage only clear the flag, so the current cycle finishes before the message is
 * deactivated.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UITapToFire : MonoBehaviour
{
    [SerializeField] private GameObject m_message;
    [SerializeField] private Image m_backingImage;
    [SerializeField] private float m_backingMaxAlpha;

    [SerializeField] private Text m_text;
    [SerializeField] private float m_textMaxAlpha;

    [SerializeField] private float m_cycleTime;
    [SerializeField] private AnimationCurve m_cycleAlpha;

    [SerializeField] private bool m_continueUntilFired = true;

    /// <summary>
    /// Extra cycles left when not continuing until fired; Show sets it to 2 and each restart
    /// decrements it first.
    /// </summary>
    private int m_loops;
    /// <summary>
    /// Read only at the end of each cycle, so clearing it takes effect after the current pulse.
    /// </summary>
    private bool m_showingMessage = false;

    private void Awake()
    {
        m_message.SetActive(false);
        // Alpha starts at 1 on both; the pulse overwrites it every frame once running.
        m_text.color = new Color(m_text.color.r, m_text.color.g, m_text.color.b, 1f);
        m_backingImage.color = new Color(m_backingImage.color.r, m_backingImage.color.g, m_backingImage.color.b, 1f);
    }

    /// <summary>
    /// Without continue-until-fired, each Show re-arms two extra cycles, giving three pulses in
    /// all; a Show during a running pulse only resets that count, and a Show after Hide restarts
    /// the pulse.
    /// </summary>
    public void Show()
    {
        if (!m_continueUntilFired)
        {
            m_loops = 2;
        }

        if (!m_showingMessage)
        {
            m_showingMessage = true;
            // Clears any pulse still finishing after Hide, so only one coroutine chain runs.
            StopAllCoroutines();
            StartCoroutine(StartMessage());
        }
    }

    public void Hide()
    {
        if (m_showingMessage)
        {
            m_showingMessage = false;
        }
    }

    private IEnumerator StartMessage()
    {
        m_message.SetActive(true);
        float cycleTimer = 0;
        while (cycleTimer < m_cycleTime)
        {
            // Both alphas use the same curve sample at cycleTimer / m_cycleTime times their own
            // max; e.g. a curve value of 0.5 with max 0.8 gives 0.4. If m_cycleTime is 0 or less
            // the loop body never runs.
            m_text.color = new Color(m_text.color.r, m_text.color.g, m_text.color.b, m_cycleAlpha.Evaluate(cycleTimer / m_cycleTime) * m_textMaxAlpha);
            m_backingImage.color = new Color(m_backingImage.color.r, m_backingImage.color.g, m_backingImage.color.b, m_cycleAlpha.Evaluate(cycleTimer / m_cycleTime) * m_backingMaxAlpha);
            cycleTimer += Time.deltaTime;
            yield return null;
        }

        if (m_showingMessage && m_continueUntilFired)
        {
            // Each cycle starts a new coroutine instead of looping in place, so the chain lasts
            // until the flag is cleared.
            StartCoroutine(StartMessage());
        }
        else if (m_showingMessage && !m_continueUntilFired && m_loops > 0)
        {
            m_loops--;
            StartCoroutine(StartMessage());
        }
        else
        {
            // Clearing the flag here lets a later Show start a fresh pulse.
            StopMessage();
            m_message.SetActive(false);
        }
    }

    public void StopMessage()
    {
        m_showingMessage = false;
    }
}
