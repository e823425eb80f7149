/*
 * Drives a head start offer screen. Each enable clears head start rewards except the shield and
 * snapshots the CN balance. The first enable also picks which buttons are visible: the ad button
 * plus one random other button, or every other button when no ad and no shield are available.
 * Popup stores the option list, SelectItem records an index, and FinishedSelecting spends that
 * option's cost and adds its weapon or token reward. OnDisable writes the snapshotted CN balance
 * back.
 */
using I2.Loc;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStartPurchase : MonoBehaviour
{
    private List<PurchaseInfo> m_purchaseInfo;

    [SerializeField] private UIHeadStartButton m_adButton;
    [SerializeField] private List<UIHeadStartButton> m_otherButtons;

    /// <summary>
    /// Read on each enable; OnDisable writes it back, so any CN change made while the screen is
    /// shown is replaced by this value when it is hidden.
    /// </summary>
    private int m_currencyAtTime;

    public class PurchaseInfo
    {
        public string m_currency;
        public int m_availableCurrency;
        public int m_cost;
        public int m_tokens;
        public WeaponProperties m_weapon;
        public bool m_available;
    }

    /// <summary>
    /// -1 means nothing is selected; FinishedSelecting returns early on any negative value.
    /// </summary>
    private int m_selection = -1;

    /// <summary>
    /// Set after the first enable so the button layout is chosen once; later enables still clear
    /// rewards and snapshot currency, then return before changing buttons.
    /// </summary>
    private bool m_chosen;

    private void OnEnable()
    {
        Bootstrap.Instance.PlayfabManager.ClearHeadStartRewardsExceptShield();
        m_currencyAtTime = Bootstrap.Instance.PlayfabManager.GetCurrency("CN");
        if (m_chosen)
        {
            return;
        }

        // Only when no head start ad is available and no shield is held are all other buttons
        // shown and the ad button hidden.
        if (!Bootstrap.Instance.AdManager.IsRewardedAdAvailable("HeadStart") && !Bootstrap.Instance.PlayfabManager.HeadStartHaveShield)
        {
            m_adButton.gameObject.SetActive(false);

            foreach(UIHeadStartButton button in m_otherButtons)
            {
                button.gameObject.SetActive(true);
            }
        }
        else
        {
            m_adButton.gameObject.SetActive(true);
            foreach(UIHeadStartButton button in m_otherButtons)
            {
                button.gameObject.SetActive(false);
            }

            //random one from the other array
            m_otherButtons[Random.Range(0, 2)].gameObject.SetActive(true);
        }

        m_chosen = true;
    }

    private void OnDisable()
    {
        // The static flag is true only around the SetCurrency call and cleared right after it.
        UICurrencyText.GlobalDisableTickUp = true;
        Bootstrap.Instance.PlayfabManager.SetCurrency("CN", m_currencyAtTime);
        UICurrencyText.GlobalDisableTickUp = false;
    }
    public void Popup(List<PurchaseInfo> purchaseInfo)
    {
        // Replaces the option list and clears the selection, so an index picked for an earlier
        // list is not carried over.
        m_purchaseInfo = purchaseInfo;
        m_selection = -1;
    }

    //Selected new item
    public void SelectItem(int item)
    {
        m_selection = item;
    }

    /// <summary>
    /// Spends the chosen option's cost and adds its head start: its weapon, else its tokens.
    /// </summary>
    public void FinishedSelecting()
    {
        // The index is assumed to lie within m_purchaseInfo; only negative and unavailable
        // selections are rejected.
        if (m_selection < 0 || !m_purchaseInfo[m_selection].m_available)
        {
            return;
        }

        PurchaseInfo info = m_purchaseInfo[m_selection];
        // The cost is removed by adding its negation; e.g. cost 50 adds -50 to info.m_currency.
        Bootstrap.Instance.PlayfabManager.AddCurrency(info.m_currency, -info.m_cost);
        if (info.m_weapon != null)
        {
            // A weapon is recorded by its CRC as text; otherwise the token count is recorded as
            // text.
            Bootstrap.Instance.PlayfabManager.AddHeadStartReward(PlayfabManager.HeadStartRewards.Weapon, info.m_weapon.CRC.ToString());
        }
        else
        {
            Bootstrap.Instance.PlayfabManager.AddHeadStartReward(PlayfabManager.HeadStartRewards.Tokens, info.m_tokens.ToString());
        }
    }
}
