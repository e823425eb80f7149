/*
 * Sets up one head-start reward button each time it is enabled. It shows the price from
 * PlayfabManager and disables the button when the price is more than the balance of currency code
 * "CN". For the Weapon reward it picks one of four weapon meshes once and stores the matching
 * weapon ID. For the Shield reward it shows the selected look when the manager reports the shield
 * is already owned. Select either spends currency and grants the reward, or, when the price is
 * zero, plays a rewarded ad whose callback grants it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeadStartButton : MonoBehaviour {

    [SerializeField]
    Text m_priceText;
    [SerializeField]
    Text m_heading;
    [SerializeField]
    Button3D m_button;
    [SerializeField]
    GameObject m_tick;
    [SerializeField]
    GameObject m_highlight;
    [SerializeField]
    GameObject m_price;

    [SerializeField]
    PlayfabManager.HeadStartRewards m_reward;

    [SerializeField]
    GameObject[] m_weaponMeshes;

    int m_randomWeapon = 0;

    uint m_weaponID;

    bool m_randomised = false;

    void OnEnable() {
        // Every enable starts from the unselected look; the shield check below or a later purchase
        // can switch it back to the selected look.
        m_price.SetActive(true);
        m_tick.SetActive(false);
        m_highlight.SetActive(false);
        m_button.isDisabled = false;

        if (m_priceText != null) {
            m_priceText.text = Bootstrap.Instance.PlayfabManager.PriceForHeadstart(m_reward).ToString();
            // The button is disabled only when the price is strictly greater than the balance,
            // e.g. price 50 with balance 30; an equal balance still allows buying.
            if (Bootstrap.Instance.PlayfabManager.PriceForHeadstart(m_reward) > Bootstrap.Instance.PlayfabManager.GetCurrency("CN")) {
                m_button.isDisabled = true;
            }
        }

        // m_randomised limits the pick to the first enable, so the shown mesh, heading and
        // m_weaponID stay the same whenever the panel is reopened.
        if (m_reward == PlayfabManager.HeadStartRewards.Weapon && !m_randomised) {
            //Hide all weapons
            foreach (GameObject go in m_weaponMeshes) {
                go.SetActive(false);
            }

            //Get a random one
            m_randomWeapon = Random.Range(0, 4);
            m_weaponMeshes[m_randomWeapon].SetActive(true);

            // Integer Random.Range(0, 4) excludes 4 and yields 0 to 3, so m_weaponMeshes needs at
            // least four entries; each index selects the heading and the weapon ID that Select
            // passes on.
            switch (m_randomWeapon) {
                case 0:
                    m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Start with Weapon"), I2.Loc.ScriptLocalization.Get("Rockits"));
                    m_weaponID = 675734480;
                    break;
                case 1:
                    m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Start with Weapon"), I2.Loc.ScriptLocalization.Get("Blaster"));
                    m_weaponID = 1953399378;
                    break;
                case 2:
                    m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Start with Weapon"), I2.Loc.ScriptLocalization.Get("Laser"));
                    m_weaponID = 1653779300;
                    break;
                case 3:
                    m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Start with Weapon"), I2.Loc.ScriptLocalization.Get("Peashooter"));
                    m_weaponID = 2770249735;
                    break;
                default:
                    break;
            }

            m_randomised = true;
        }

        //If we have the shield (eg, bought player shield with boost), turn us on
        if (m_reward == PlayfabManager.HeadStartRewards.Shield && Bootstrap.Instance.PlayfabManager.HeadStartHaveShield) {
            VisualSelect();

        }
    }

    public void Select() {
        //Either use a headstart item, or watch an ad to get the reward
        if (Bootstrap.Instance.PlayfabManager.PriceForHeadstart(m_reward) != 0) {

            // A non-zero price is paid by adding its negative to "CN"; m_weaponID is 0 for every
            // reward other than Weapon because only the weapon branch sets it.
            Bootstrap.Instance.PlayfabManager.AddCurrency("CN", -Bootstrap.Instance.PlayfabManager.PriceForHeadstart(m_reward));

            Bootstrap.Instance.PlayfabManager.AddHeadStartReward(m_reward, m_weaponID.ToString());
            VisualSelect();
        } else {
            // A zero price means the reward comes from a rewarded ad instead, and AdCallback
            // receives its outcome.
            Bootstrap.Instance.AdManager.ShowRewardedVideoAd(Bootstrap.Instance.PlayfabManager.PlacementForHeadstart(m_reward), AdCallback);
        }
    }

    /// <summary>
    /// Shared selected look: hides the price, shows tick and highlight, and disables the button so
    /// it can't be chosen again.
    /// </summary>
    void VisualSelect() {
        m_price.SetActive(false);
        m_tick.SetActive(true);
        m_highlight.SetActive(true);
        m_button.isDisabled = true;
    }

    /// <summary>
    /// The reward is granted only when the ad reports success; on failure the button stays
    /// available.
    /// </summary>
    public void AdCallback(bool success) {
        //Add Head start item, and mark as activated
        if (success) {
            //Give us a reward
            Bootstrap.Instance.PlayfabManager.AddHeadStartReward(m_reward, m_weaponID.ToString());
            VisualSelect();
        }
    }
}
