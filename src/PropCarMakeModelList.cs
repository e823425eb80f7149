using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every make and model of car in the game.
/// </summary>
public class PropCarMakeModelList : ScriptableObject
{
	public List<CarMakeAndModel> m_carDefinitionList = new List<CarMakeAndModel>();

	/// <summary>
	/// Returns the model whose asset name matches, or null.
	/// </summary>
	public CarMakeAndModel Find(string name)
	{
		foreach (var car in m_carDefinitionList)
		{
			if (car.name == name)
				return car;
		}
		return null;
	}

	/// <summary>
	/// Picks a model with chance in proportion to its m_weighting.
	/// </summary>
	public CarMakeAndModel Random()
	{
		var total = 0;
		foreach (var car in m_carDefinitionList)
			total += car.m_weighting;

		var roll = UnityEngine.Random.Range(0, total);
		foreach (var car in m_carDefinitionList)
		{
			if (roll < car.m_weighting)
				return car;
			roll -= car.m_weighting;
		}
		return null;
	}
}
