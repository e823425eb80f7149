using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the display cars shown in menus from car definitions.
/// </summary>
public class UIRewardController : MonoBehaviour
{
	//car template that display cars are cloned from
	[SerializeField]
	private Car m_carPrefab;

	private Dictionary<CarInstanceDefinition, Car> m_cars = new Dictionary<CarInstanceDefinition, Car>();

	/// <summary>
	/// The display car dressed as the given definition: made on the first call and given back
	/// while it stands dressed so; null when there is no definition.
	/// </summary>
	public Car GetCar(CarInstanceDefinition definition)
	{
		if (definition == null)
		{
			return null;
		}
		Car car;
		if (m_cars.TryGetValue(definition, out car) && car != null && car.m_carDefinition == definition)
		{
			return car;
		}
		car = Instantiate(m_carPrefab, transform, false);
		car.UpdateFromGarageInfo(definition);
		car.gameObject.SetActive(true);
		m_cars[definition] = car;
		return car;
	}
}
