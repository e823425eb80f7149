/*
 * Acts as a trigger zone that invokes inspector-wired events when the local player's car object
 * enters or leaves it. Colliders on any other game object are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class MainPlayerRange : MonoBehaviour
{
	[SerializeField]
	private UnityEvent m_onEnter;

	[SerializeField]
	private UnityEvent m_onExit;

	private void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == Car.LocalPlayerCar.gameObject)
		{
			m_onEnter.Invoke();
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.gameObject == Car.LocalPlayerCar.gameObject)
		{
			m_onExit.Invoke();
		}
	}
}
