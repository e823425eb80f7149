using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shop cannon sequence; keeps the landing spots that register themselves with it.
/// </summary>
public class ShopLaunchSequencer : MonoBehaviour
{
	private List<CannonDestination> m_destinations = new List<CannonDestination>();

	public void RegisterDestination(CannonDestination destination)
	{
		m_destinations.Add(destination);
	}
}
