/*
 * On enable, writes a localized chance line into the Text on this same object. The localization
 * key is chosen by the serialized rarity, and m_amount is passed as the format argument.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIRarityLocaliser : MonoBehaviour
{
    [SerializeField]
    private int m_amount;

    [SerializeField]
    private Rarity m_rarity;

    private void OnEnable()
    {
        string chanceText;

        switch (m_rarity)
        {
            case Rarity.Common:
                chanceText = ScriptLocalization.GetFormat("Chance Common", m_amount.ToString());
                break;
            case Rarity.Special:
                chanceText = ScriptLocalization.GetFormat("Chance Special", m_amount.ToString());
                break;
            case Rarity.Rare:
                chanceText = ScriptLocalization.GetFormat("Chance Rare", m_amount.ToString());
                break;
            case Rarity.Legendary:
                chanceText = ScriptLocalization.GetFormat("Chance Legendary", m_amount.ToString());
                break;
            // This is reached only if the serialized value is not one of the four members.
            default:
                chanceText = "???";
                break;
        }

        gameObject.GetComponent<Text>().text = chanceText;
    }

    /// <summary>
    /// Private, so only this component's serialized field uses these values.
    /// </summary>
    private enum Rarity
    {
        Common,
        Special,
        Rare,
        Legendary
    }
}
