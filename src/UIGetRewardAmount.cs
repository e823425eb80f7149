/*
 * On enable, writes item m_id's reward amount into the text. With m_currencySpecific blank, the
 * first amount, with thousands separators, fills the m_loc template. Otherwise the amount for the
 * matching currency shows as "+N", and the text stays unchanged if none matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGetRewardAmount : MonoBehaviour {
    [SerializeField]
    private Text m_text;
    [SerializeField]
    private string m_loc;
    [SerializeField]
    private string m_id;
    //If this is blank, we just return the first returned
    [SerializeField]
    private string m_currencySpecific = string.Empty;

    void OnEnable () {
        string[] currencies;
        uint[] amounts;
        Bootstrap.Instance.PlayfabManager.GetCurrencyRewardForItem(m_id, out currencies, out amounts);

        if (m_currencySpecific == string.Empty) {
            m_text.text = I2.Loc.ScriptLocalization.GetFormat(m_loc, string.Format("{0:n0}", amounts[0]));
        } else {
            for (int i = 0; i < currencies.Length; i++) {
                if (currencies[i] == m_currencySpecific) {
                    m_text.text = string.Format("+{0:n0}", amounts[i]);
                    break;
                }
            }
        }
    }
}
