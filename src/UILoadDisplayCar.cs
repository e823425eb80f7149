using UnityEngine;

/// <summary>
/// Spot on a menu podium that shows one car built from a stored car definition.
/// </summary>
public class UILoadDisplayCar : MonoBehaviour
{
	[SerializeField]
	private UIRewardController m_rewardController;

	private Car m_car;

	/// <summary>
	/// The first call builds the display car on this spot; later calls re-dress the same car.
	/// </summary>
	public void UpdateCar(StoredCar storedCar)
	{
		CarInstanceDefinition definition = storedCar.CarInstanceDefinition;
		if (m_car == null)
		{
			m_car = m_rewardController.GetCar(definition);
			m_car.transform.SetParent(transform, false);
			m_car.transform.localPosition = Vector3.zero;
			m_car.transform.localRotation = Quaternion.identity;
		}
		else
		{
			m_car.UpdateFromGarageInfo(definition);
		}
	}
}
