/*
 * Runs a rewarded ad flow in two callback stages. WatchRewardedAd disables the button, shows a
 * loading swirl and requests an ad for the placement with GiveReward as callback. A successful ad
 * goes on to PlayfabManager.WatchAd with RemoveSpinner as callback, which updates the texts,
 * dismisses the swirl and, after a delay, invokes the success event. The pending flag survives
 * disable and enable, so the button stays disabled while a result is awaited.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections;
using UnityEngine.Events;

public class UIWatchAd : MonoBehaviour
{
    [SerializeField] private UIBlockingMessageManager m_blockingMessageManager;
    [SerializeField] private Text m_rewardText;
    [SerializeField] private Button3D m_adButton;
    [SerializeField] private Text m_watchText;
    [SerializeField] private string m_beforeWatchText;
    [SerializeField] private string m_afterWatchText;
    [SerializeField] private GameObject m_adObject;
    [SerializeField] private UnityEvent m_onSuccess;
    [SerializeField] private MenuController m_controller;

    [SerializeField] private string m_placement = "Shop";
    [SerializeField] private float m_successDelay = 0.5f;

    /// <summary>
    /// True between the ad request and GiveReward; OnEnable uses it to keep the button disabled and
    /// to leave the ad object's visibility alone.
    /// </summary>
    private bool m_waitingForResult;

    public void WatchRewardedAd()
    {
        m_adButton.isDisabled = true;
        m_blockingMessageManager.CreatePrefilledMessage(m_blockingMessageManager.m_loadingSwirlMessageTemplate);

        Bootstrap.Instance.AdManager.ShowRewardedVideoAd(m_placement, GiveReward);
        m_waitingForResult = true;
    }

    private void OnEnable()
    {
        // Skips the whole refresh while the controller reports an aspect change, leaving texts and
        // button state unchanged.
        if (m_controller != null && m_controller.IsAspectChanging)
        {
            return;
        }

        m_adButton.isDisabled = m_waitingForResult;

        if (m_watchText != null)
        {
            m_watchText.text = ScriptLocalization.Get(m_beforeWatchText);
        }
        if (m_rewardText != null)
        {
            // With no Bootstrap instance the reward text shows 0 coins.
            m_rewardText.text = ScriptLocalization.GetFormat("Coin Reward", Bootstrap.Instance == null ? "0" : Bootstrap.Instance.AdManager.ShopAdCoins.ToString());
        }

        if (!m_waitingForResult)
        {
            // Availability is rechecked only when no result is pending; a missing Bootstrap counts
            // as unavailable.
            bool available = Bootstrap.Instance == null ? false : Bootstrap.Instance.AdManager.IsRewardedAdAvailable(m_placement);

            if (m_adObject != null)
            {
                m_adObject.SetActive(available);
            }
        }
    }

    private void GiveReward(bool success)
    {
        if (success)
        {
            // Only a successful ad reaches WatchAd; the spinner stays up until RemoveSpinner runs.
            Bootstrap.Instance.PlayfabManager.WatchAd(RemoveSpinner);
        }
        else
        {
            m_adButton.isDisabled = false;
            m_blockingMessageManager.DismissMessage(false);
        }

        // Cleared in both branches, so the next enable rechecks ad availability.
        m_waitingForResult = false;
    }

    private void RemoveSpinner(bool success)
    {
        if (success)
        {
            m_rewardText.text = ScriptLocalization.GetFormat("You got coins", Bootstrap.Instance.AdManager.ShopAdCoins.ToString());
            if (m_watchText != null)
            {
                m_watchText.text = ScriptLocalization.Get(m_afterWatchText);
            }

            StartCoroutine(SuccessInternal());            
        }
        else
        {
            // Only a failed reward re-enables the button; after success it stays disabled.
            m_adButton.isDisabled = false;
        }
        // The spinner is dismissed whatever the outcome.
        m_blockingMessageManager.DismissMessage(false);
    }

    private IEnumerator SuccessInternal()
    {
        // The event fires m_successDelay seconds after the success texts appear; the coroutine
        // stops if this object is deactivated first.
        yield return new WaitForSeconds(m_successDelay);
        if (m_onSuccess != null)
        {
            m_onSuccess.Invoke();
        }
    }

    public void GiveCoinRewardVisual(float delay)
    {
        StartCoroutine(InternalGiveCoinReward(delay));
    }

    private IEnumerator InternalGiveCoinReward(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Adds ShopAdCoins to the CN balance, reading the amount when the delay ends.
        Bootstrap.Instance.PlayfabManager.AddCurrency("CN", Bootstrap.Instance.AdManager.ShopAdCoins);
    }
}
