/*
 * Rebuilds the grid of brand logos on every enable by destroying the previous clones and cloning a
 * hidden template once per car definition. Definitions flagged m_ignoreAndDontUpload are skipped,
 * and the rest are sorted by localisation name. Cars the player has found get the unlocked
 * material and a white logo, while the rest get the locked material. The found count and the
 * number of non-ignored cars feed both the heading and m_completionRatio.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Logo Display on homepage
/// </summary>
public class UICarsUnlocked : MonoBehaviour
{
    [SerializeField] private PropCarMakeModelList m_makeList;

    //For displaying in logo UI grid
    [SerializeField] private GameObject m_carLogo;

    //Locked and unlocked materials
    [SerializeField] private Material m_lockedMaterial;
    [SerializeField] private Material m_unlockedMaterial;

    [SerializeField] private Text m_heading;

    public float m_completionRatio;

    //Pool of display logo's
    private List<GameObject> m_cars = new List<GameObject>();

    private void OnEnable()
    {
        // The template stays hidden, and each clone is placed under the same parent.
        m_carLogo.SetActive(false);

        foreach (var car in m_cars)
        {
            Destroy(car);
        }
        m_cars.Clear();

        int foundcars = 0;


        int dontUploadCarCount = 0;

        CarMakeAndModel[] carsArrayToSort = new CarMakeAndModel[m_makeList.m_carDefinitionList.Count];
        m_makeList.m_carDefinitionList.CopyTo(carsArrayToSort);

        var orderedCars = carsArrayToSort.OrderBy(w => w.m_localisationName);

        //Instatiate logo componets for prefabs and set them up with correct sprites and materials from databse
        foreach (CarMakeAndModel car in orderedCars)
        {
            if (car.m_ignoreAndDontUpload)
            {
                dontUploadCarCount++;
            }
            else
            {
                GameObject newLogo = Instantiate(m_carLogo, m_carLogo.transform.parent, false);
                newLogo.transform.GetChild(0).GetComponent<Image>().sprite = car.m_brandLogo;
                if (Bootstrap.Instance.PlayfabManager.HasFoundCar(car.name))
                {
                    newLogo.GetComponent<Image>().material = m_unlockedMaterial;
                    newLogo.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                    foundcars++;
                }
                else
                {
                    //Set Material to greyscale
                    newLogo.GetComponent<Image>().material = m_lockedMaterial;
                }

                newLogo.SetActive(true);
                m_cars.Add(newLogo);
            }
        }

        m_heading.text = string.Format(I2.Loc.ScriptLocalization.Get("Cars Unlocked Count"), foundcars.ToString(), (m_makeList.m_carDefinitionList.Count - dontUploadCarCount).ToString());

        // Ignored cars are left out of the total. For example, 10 definitions with 2 ignored and 4
        // found gives 4/8 = 0.5. If every definition is ignored, this is 0/0 and the result is
        // NaN.
        m_completionRatio = (float)foundcars / (float)(m_makeList.m_carDefinitionList.Count - dontUploadCarCount);
    }
}
