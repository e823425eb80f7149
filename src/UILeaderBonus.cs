/*
 * Animates a leader points-bonus popup. ShowBonus sets the localized text, activates the holder,
 * and starts a scale-in plus a wobble that restarts itself after each pass; SetTimerFill lets a
 * caller drive the timer image. m_isVisible stops repeated ShowBonus calls from restarting the
 * animation, so they only reset the timer fill. Pressing H runs a scale-out that deactivates the
 * holder at its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILeaderBonus : MonoBehaviour {
    [Header("Animation Settings")]
    [SerializeField]
    private Transform m_leaderBonusHolder;
    [SerializeField]
    private AnimationCurve m_scaleCurve;
    [SerializeField]
    private float m_scaleTime;
    [SerializeField]
    private AnimationCurve m_wobbleCurve;
    [SerializeField]
    private float m_wobbleFactor;
    [SerializeField]
    private float m_wobbleTime;
    [Header("Timer")]
    [SerializeField]
    private Image m_timerFill;
    [Header("Bonuses")]
    [SerializeField]
    private Vector2 m_onScreenPos;
    [SerializeField]
    private Vector2 m_pffScreenPos;
    [SerializeField]
    private Transform[] m_bonusList;
    [SerializeField]
    private Text m_bonusText;

    /// <summary>
    /// True from ShowBonus until the H-key hide; OnEnable also clears it.
    /// </summary>
    private bool m_isVisible;

    void OnEnable() {
        m_leaderBonusHolder.gameObject.SetActive(false);
        m_isVisible = false;
    }
      
    void Update() {
        if (Input.GetKeyDown(KeyCode.H)) {
            StartCoroutine(HideBonusAnim());
            m_isVisible = false;
        }
    }

    public void ShowBonus(string reward, int amount) {
        if (m_isVisible == false) {
            m_isVisible = true;
            m_bonusText.text = I2.Loc.ScriptLocalization.GetFormat("Points Bonus", amount);
            m_leaderBonusHolder.gameObject.SetActive(true);
            // Stops the still-looping wobble and any running hide first, so only one set of
            // coroutines writes the holder's scale and rotation.
            StopAllCoroutines();
            StartCoroutine(ShowBonusAnim());
            StartCoroutine(WobbleAnim());
        }

        m_timerFill.fillAmount = 0f;
    }

    public void GiveBonus(){
        
    }

    public void SetTimerFill(float fill) {
        m_timerFill.fillAmount = fill;
    }

    private IEnumerator ShowBonusAnim() {
        float timer = 0f;
        while(timer < m_scaleTime) {
            // LerpUnclamped lets curve values above 1 overshoot; a curve value of 1.2 gives scale
            // 1.2 for that frame.
            m_leaderBonusHolder.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, m_scaleCurve.Evaluate(timer / m_scaleTime));
            timer += Time.deltaTime;
            yield return null;
        }

        m_leaderBonusHolder.localScale = Vector3.one;
    }

    private IEnumerator WobbleAnim() {
        float timer = 0f;
        while (timer < m_wobbleTime) {
            m_leaderBonusHolder.localRotation = Quaternion.AngleAxis(m_wobbleFactor * m_wobbleCurve.Evaluate(timer / m_wobbleTime), Vector3.forward);
            timer += Time.deltaTime;
            yield return null;
        }

        // Starts a fresh pass rather than looping, so the wobble keeps going until
        // StopAllCoroutines.
        StartCoroutine(WobbleAnim());
    }

    private IEnumerator HideBonusAnim() {
        float timer = 0f;
        while (timer < m_scaleTime) {
            // Evaluates the scale curve backwards at 1 - t, so the hide mirrors the show, ending
            // at the curve's value for 0.
            m_leaderBonusHolder.localScale = Vector3.LerpUnclamped(Vector3.zero, Vector3.one, m_scaleCurve.Evaluate(1f - (timer / m_scaleTime)));
            timer += Time.deltaTime;
            yield return null;
        }

        m_leaderBonusHolder.gameObject.SetActive(false);
    }
}
