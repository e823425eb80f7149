using UnityEngine;

/// <summary>
/// Sequence that presents a newly won car; holds the car that the unlocked-car screen shows.
/// </summary>
public class UICarSequence : MonoBehaviour
{
	public CarInstanceDefinition m_carToShow;
}
