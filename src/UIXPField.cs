/*
 * Shows the player's XP level, fill bar and points text. On enable the values come from
 * PlayfabManager, or, when the override flag is set, the level and bar come from shared static
 * values. AnimateBarFill enlarges the text's parent, plays a looping gain sound, moves the bar and
 * count from the previous values over 0.3 seconds, stops the sound and scales back over 0.2
 * seconds. OnDisable stops the loop sound if the object goes away mid-animation.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;
using I2.Loc;

public class UIXPField : MonoBehaviour
{
    public Text m_levelText;
    public Image m_levelImage;
    public Text m_progressText;

    public bool m_useStaticOverride = false;
    /// <summary>
    /// Shared by every instance; read only by instances with m_useStaticOverride, and only on
    /// enable.
    /// </summary>
    public static int m_overrideLevel;
    public static float m_overrideProgress;

    /// <summary>
    /// Captured from the progress text itself on enable, but applied to the text's parent at the
    /// end of the animation.
    /// </summary>
    private Vector3 m_origScale;

    [SerializeField, MasterAudioBusGroup("Menu")] private MasterAudioLink m_gainAudioLink;
    private MasterAudioLoopLink m_loopLink;

    private void OnEnable()
    {
        m_origScale = m_progressText.transform.localScale;

        // Without a Bootstrap instance all three fields keep their current content.
        if (Bootstrap.Instance != null)
        {
            if (m_useStaticOverride)
            {
                // Levels are stored from 0 and shown from 1; e.g. stored level 4 shows as 5.
                m_levelText.text = (m_overrideLevel + 1).ToString();
                // Mathf.Lerp clamps its t, so progress outside 0 to 1 is clamped before becoming
                // the fill.
                m_levelImage.fillAmount = Mathf.Lerp(0, 1, m_overrideProgress);
                // Only the level and bar use the override; the points text still comes from the
                // live PlayfabManager values.
                m_progressText.text = Bootstrap.Instance.PlayfabManager.XPCurrentPoints + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPLevel);
            }
            else
            {
                m_levelText.text = (Bootstrap.Instance.PlayfabManager.XPLevel + 1).ToString();
                m_levelImage.fillAmount = Mathf.Lerp(0, 1, Bootstrap.Instance.PlayfabManager.XPProgress);
                m_progressText.text = Bootstrap.Instance.PlayfabManager.XPCurrentPoints + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPLevel);
            }
        }
    }

    private void OnDisable()
    {
        // The bar animation ends with this object, so its gain sound does too.
        if (m_loopLink != null)
        {
            m_loopLink.Stop();
        }
    }

    public void AnimateBarFill()
    {
        
        StartCoroutine(BarAnimation());
    }

    private IEnumerator BarAnimation()
    {
        float timer = 0;
        m_progressText.transform.parent.localScale = Vector3.one * 1.5f;
        // The loop handle is written through ref into m_loopLink, which the end of this coroutine
        // and OnDisable stop.
        m_gainAudioLink.PlayLoop(null, ref m_loopLink);
        while (timer < 0.3f)
        {
            // Checked every frame: after a level-up the bar runs from the previous progress to
            // full and the count up to the previous level's requirement; otherwise both run to the
            // current values.
            if (Bootstrap.Instance.PlayfabManager.XPLevel > Bootstrap.Instance.PlayfabManager.XPPreviousLevel)
            {
                m_levelImage.fillAmount = Mathf.Lerp(Bootstrap.Instance.PlayfabManager.XPPreviousProgress, 1, timer / 0.3f);
                // e.g. previous 40 points, 100 needed and a level-up: at timer 0.15, t is 0.5 and
                // the text reads 70/100.
                float xp = Mathf.Lerp(Bootstrap.Instance.PlayfabManager.XPPreviousPoints, Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel), timer / 0.3f);
                float needed = Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel);

                m_progressText.text = ((int)xp).ToString() + "/" + ((int)needed).ToString();
            }
            else
            {
                m_levelImage.fillAmount = Mathf.Lerp(Bootstrap.Instance.PlayfabManager.XPPreviousProgress, Bootstrap.Instance.PlayfabManager.XPProgress, timer / 0.3f);
                float xp = Mathf.Lerp(Bootstrap.Instance.PlayfabManager.XPPreviousPoints, Bootstrap.Instance.PlayfabManager.XPCurrentPoints, timer / 0.3f);
                // The denominator uses the previous level's requirement in both branches.
                float needed = Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel);

                m_progressText.text = ((int)xp).ToString() + "/" + ((int)needed).ToString();
            }

            timer += Time.deltaTime;
            yield return null;
        }

        // Set after the loop because the last frame's t stays below 1; after a level-up the text
        // reads full, e.g. 100/100.
        if (Bootstrap.Instance.PlayfabManager.XPLevel > Bootstrap.Instance.PlayfabManager.XPPreviousLevel)
        {
            float xp = Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel);
            float needed = Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel);
            m_progressText.text = ((int)xp).ToString() + "/" + ((int)needed).ToString();
        }
        else
        {
            float xp = Bootstrap.Instance.PlayfabManager.XPCurrentPoints;
            float needed = Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel);
            m_progressText.text = ((int)xp).ToString() + "/" + ((int)needed).ToString();
        }

        // The gain sound stops when the fill ends, before the scale-back.
        m_loopLink.Stop();

        timer = 0;
        while (timer < 0.2f)
        {
            // Eases the parent from 1.5 times back to the saved scale, then the line after the
            // loop snaps it exactly.
            m_progressText.transform.parent.localScale = Vector3.Lerp(Vector3.one * 1.5f, m_origScale, timer / 0.2f);
            timer += Time.deltaTime;
            yield return null;
        }

        m_progressText.transform.parent.localScale = m_origScale;
    }

}
