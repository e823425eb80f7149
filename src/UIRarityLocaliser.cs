using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIRarityLocaliser : MonoBehaviour
{
    [SerializeField]
    private int m_amount;

    [SerializeField]
    private Rarity m_rarity;

    /// <summary>
    /// Writes the localised chance text, with m_amount filled in, into the Text on this same
    /// object.
    /// </summary>
    private void OnEnable()
    {
        string key;

        switch (m_rarity)
        {
            case Rarity.Common:
                key = ScriptLocalization.GetFormat("Chance Common", m_amount.ToString());
                break;
            case Rarity.Special:
                key = ScriptLocalization.GetFormat("Chance Special", m_amount.ToString());
                break;
            case Rarity.Rare:
                key = ScriptLocalization.GetFormat("Chance Rare", m_amount.ToString());
                break;
            case Rarity.Legendary:
                key = ScriptLocalization.GetFormat("Chance Legendary", m_amount.ToString());
                break;
            default:
                // Shown when the rarity matches no case.
                key = "???";
                break;
        }

        gameObject.GetComponent<Text>().text = key;
    }

    private enum Rarity
    {
        Common,
        Special,
        Rare,
        Legendary
    }
}
