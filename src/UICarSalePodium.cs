/*
 * Spins the podium around m_axis every frame and uses two display cars that take turns changing
 * model. A car swap starts whenever the y Euler angle crosses 90 (for the first car) or 270 (for
 * the second). On enable, the podium resets its angle and loads two consecutive entries from
 * m_carToLoad, starting at a random one. Each swap advances the shared m_currindex, so the two
 * cars together step through the array in order and wrap at its end.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Podium for homepage that cycles cars around
/// </summary>
public class UICarSalePodium : MonoBehaviour
{

    //Rotates the carCycler game object 
    [SerializeField] private Vector3 m_axis;
    [SerializeField] private float m_rate;
    
    //UI Manager for Car Swtiching
    [Header("CarSwitching")]
    [SerializeField] private UIRewardController m_rewardController;

    //Car to load
    [Header("Car to load")]
    [SerializeField] private StoredCar[] m_carToLoad;
    [SerializeField] private float m_wheelsAngle;

    [SerializeField] private UILoadDisplayCar m_displayCar1;
    [SerializeField] private UILoadDisplayCar m_displayCar2;

    //Animation Variables
    [Header("CarSwapAnim")]
    [SerializeField] private float m_transitionTime;
    [SerializeField] private AnimationCurve m_transitionCurve;

    private int m_currindex;

    private void OnEnable()
    {
        // Resets the spin to a fixed start angle each time the podium is enabled, before the cars
        // are reloaded.
        gameObject.transform.localRotation = Quaternion.AngleAxis(200, m_axis);
        SetUpCars();
    }

    // Update is called once per frame
    void Update()
    {
        // Each check asks whether this frame's step carries the angle from below the mark to above
        // it, so a swap fires once per crossing. For example, y at 89.5 with a step of 1 reaches
        // 90.5 and starts ChangeCar for car 1.
        if (gameObject.transform.localRotation.eulerAngles.y < 90)
        {
            if ((gameObject.transform.localRotation * Quaternion.AngleAxis(m_rate * Time.deltaTime, m_axis)).eulerAngles.y > 90)
            {
                StartCoroutine(ChangeCar(m_displayCar1));
            }
        }
        if (gameObject.transform.localRotation.eulerAngles.y < 270)
        {
            if ((gameObject.transform.localRotation * Quaternion.AngleAxis(m_rate * Time.deltaTime, m_axis)).eulerAngles.y > 270)
            {
                StartCoroutine(ChangeCar(m_displayCar2));
            }
        }

        // Applies the same per-frame step that the checks above tested, so the crossing they
        // predicted is the one that happens.
        gameObject.transform.localRotation = gameObject.transform.localRotation * Quaternion.AngleAxis(m_rate * Time.deltaTime, m_axis);
    }

    //Set up the cars for the weekly rewards
    private void SetUpCars()
    {
        // A stopped ChangeCar never restores its car's scale, so both cars are set back to full
        // size here.
        StopAllCoroutines();
        m_displayCar1.transform.localScale = Vector3.one;
        m_displayCar2.transform.localScale = Vector3.one;

        // Random.Range with ints returns 0 to 99, and the modulo maps it onto the array. With 3
        // cars and a roll of 47, car 1 shows index 1 and car 2 shows index 2.
        m_currindex = Random.Range(0, 100) % m_carToLoad.Length;

        //Load a car
        m_displayCar1.UpdateCar(m_carToLoad[m_currindex]);
        m_currindex = (m_currindex + 1) % m_carToLoad.Length;

        m_displayCar2.UpdateCar(m_carToLoad[m_currindex]);
    }

    //Swap out cars on podium
    private IEnumerator ChangeCar(UILoadDisplayCar displayCar)
    {
        // The index is advanced before the car shrinks. Continuing the example, the next swap
        // loads index 0.
        m_currindex = (m_currindex + 1) % m_carToLoad.Length;

        Vector3 origScale = displayCar.transform.localScale;
        float time = 0;
        while (time < m_transitionTime)
        {
            // A curve value of 0 keeps full size and 1 gives 60 percent. LerpUnclamped lets a
            // curve that overshoots scale past either end.
            displayCar.transform.localScale = Vector3.LerpUnclamped(origScale, origScale * 0.6f, m_transitionCurve.Evaluate(time / m_transitionTime));
            time += Time.deltaTime;
            yield return null;
        }
        displayCar.UpdateCar(m_carToLoad[m_currindex]);

        time = 0;
        while (time < m_transitionTime)
        {
            // The curve is read backwards, so the car grows back along a mirror of its shrink.
            displayCar.transform.localScale = Vector3.LerpUnclamped(origScale, origScale * 0.6f, m_transitionCurve.Evaluate(1- (time / m_transitionTime)));
            time += Time.deltaTime;
            yield return null;
        }
        // The loop can end before the curve reaches its end, so the original scale is set exactly.
        displayCar.transform.localScale = origScale;
    }

}
