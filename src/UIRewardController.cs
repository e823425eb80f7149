using UnityEngine;

/// <summary>
/// Builds the display cars shown in menus from car definitions.
/// </summary>
public class UIRewardController : MonoBehaviour
{
	//car template that display cars are cloned from
	[SerializeField]
	private Car m_carPrefab;

	/// <summary>
	/// A new display car dressed as the given definition, or null when there is no definition.
	/// </summary>
	public Car GetCar(CarInstanceDefinition definition)
	{
		if (definition == null)
		{
			return null;
		}
		Car car = Instantiate(m_carPrefab, transform, false);
		car.UpdateFromGarageInfo(definition);
		car.gameObject.SetActive(true);
		return car;
	}
}
