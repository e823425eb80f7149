/*
 * Animates a token visual: every enable resets it and grows its scale from zero along a curve, and
 * DoAnimateOut moves it toward an offset while scaling it along two more curves, then clears the
 * image colour and destroys the whole game object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UITokenAnimation : MonoBehaviour
{
    [SerializeField] private float m_animateInTime;
    [SerializeField] private AnimationCurve m_scaleInCurve;

    [SerializeField] private float m_animateOutTime;
    [SerializeField] private Vector3 m_offset;
    [SerializeField] private AnimationCurve m_animateOutCurve;
    [SerializeField] private AnimationCurve m_scaleOutCurve;

    [SerializeField] private Transform m_visual;
    [SerializeField] private Image m_visualImage;

    private void OnEnable()
    {
        StartCoroutine(AnimateIn());
    }

    private IEnumerator AnimateIn()
    {
        float timer = 0;
        // Scale, colour and position are reset first, so an object enabled again after a partial
        // out animation starts from the same state.
        m_visual.localScale = Vector3.zero;
        m_visualImage.color = Color.white;
        m_visual.localPosition = Vector3.zero;
        while(timer < m_animateInTime)
        {
            m_visual.localScale = Vector3.one * m_scaleInCurve.Evaluate(timer / m_animateInTime);
            timer += Time.deltaTime;
            yield return null;
        }
        // Snaps to exact full scale, since the last sampled time inside the loop is below
        // m_animateInTime.
        m_visual.localScale = Vector3.one;
    }

    public void DoAnimateOut()
    {
        StartCoroutine(AnimateOut());
    }

    private IEnumerator AnimateOut()
    {
        float timer = 0;
        while(timer < m_animateOutTime)
        {
            // Position is the offset times the curve value; e.g. a curve value of 1 places the
            // visual at m_offset.
            m_visual.localPosition = m_offset * m_animateOutCurve.Evaluate(timer / m_animateOutTime);
            m_visual.localScale = Vector3.one * m_scaleOutCurve.Evaluate(timer / m_animateOutTime);
            timer += Time.deltaTime;
            yield return null;
        }

        m_visualImage.color = Color.clear;
        // Destroys the whole game object, not just the visual.
        Destroy(gameObject);
    }
}
