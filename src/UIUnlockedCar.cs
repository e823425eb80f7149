/*
 * On each enable, writes the localised name of the car held by the sequence into the heading,
 * falling back to the raw key with a warning when the lookup returns an empty string.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIUnlockedCar : MonoBehaviour
{
    [SerializeField, Header("Heading")] private Text m_headingText;

    //Tags
    [SerializeField, Header("Tags")] private UICarSequence m_sequence;

    private void OnEnable()
    {
        DisplayCarStats(m_sequence.m_carToShow);
    }

    private void DisplayCarStats(CarInstanceDefinition car)
    {
        m_headingText.text = GetLocalisedString(car.m_carMakeAndModel.m_localisationName);
    }

    private string GetLocalisedString(string s)
    {
        string localised = ScriptLocalization.Get(s);
        // Only an exact empty string triggers the fallback; a null result is returned as it is.
        if (localised == string.Empty)
        {
            Debug.LogWarning("Missing Loc: " + s);

            return s;
        }
        return localised;
    }
}
