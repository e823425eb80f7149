/*
 * Shows weapon ammo as a count text and two fill bars. SetUpAmmo stores the max and fills
 * everything; SpendAmmo drops one round, updates the main bar at once and the spent bar after a
 * short delay, and at the low ammo trigger starts a repeating colour pulse on the text. Refill
 * restores the bars and clears the low flag, which ends the pulse after its current cycle.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections;

public class UIWeaponAmmo : MonoBehaviour
{
    private int m_currentAmmo;
    [SerializeField] private Image m_ammoImage;
    [SerializeField] private Image m_spentAmmoImage;
    [SerializeField] private float m_spentBlipTime;

    [SerializeField, Header("Low Ammo Animation")]
    private AnimationCurve m_lowAmmoCurve;
    [SerializeField] private Color m_lowAmmoColor;
    [SerializeField] private float m_lowAmmoPulseTime;
    [SerializeField] private int m_lowAmmoTrigger;
    [SerializeField] private Text m_text;

    private bool isLowAmmo;
    private int m_maxAmmo;

    public void SetUpAmmo(int maxAmmo)
    {
        m_maxAmmo = maxAmmo;
        m_ammoImage.fillAmount = 1f;
        m_spentAmmoImage.fillAmount = 1f;
        m_currentAmmo = maxAmmo;
        m_text.text = maxAmmo.ToString();
        m_text.color = Color.white;
        // Moves the count text to the end of its siblings so it draws over the bars.
        m_text.transform.SetAsLastSibling();
    }

    public void Refill(int maxAmmo)
    {
        m_currentAmmo = maxAmmo;
        // Refill does not change m_maxAmmo, so later fills still divide by the value from
        // SetUpAmmo.
        isLowAmmo = false;
        m_ammoImage.fillAmount = 1f;

        m_spentAmmoImage.fillAmount = 1f;
        m_text.text = maxAmmo.ToString();
    }

    //Spend ammo
    public void SpendAmmo()
    {
        m_currentAmmo--;
        // e.g. max 10 after one shot: current 9 and fill 0.9, which the spent bar reaches after
        // m_spentBlipTime.
        m_ammoImage.fillAmount = (float)m_currentAmmo / (float)m_maxAmmo;

        StartCoroutine(DelayedMove((float)m_currentAmmo / (float)m_maxAmmo));
        m_text.text = m_currentAmmo.ToString();

        // The flag lets only one pulse chain start; e.g. with trigger 3, it starts on the shot
        // that leaves 3.
        if (!isLowAmmo && m_currentAmmo <= m_lowAmmoTrigger)
        {
            isLowAmmo = true;
            StartCoroutine(LowAmmo());
        }
    }

    public int Ammo
    {
        get
        {
            return m_currentAmmo;
        }
    }

    //Low ammo animation
    private IEnumerator LowAmmo()
    {
        float timer = 0;
        while(timer < m_lowAmmoPulseTime)
        {
            m_text.color = Color.Lerp(Color.white, m_lowAmmoColor, m_lowAmmoCurve.Evaluate(timer / m_lowAmmoPulseTime));
            timer += Time.deltaTime;
            yield return null;
        }

        if (isLowAmmo)
        {
            // Restarts itself each cycle while low ammo holds; the flag is read only between
            // cycles.
            StartCoroutine(LowAmmo());
        }
    }

    private IEnumerator DelayedMove(float fill)
    {
        yield return new WaitForSeconds(m_spentBlipTime);
        m_spentAmmoImage.fillAmount = fill;
    }

  }
