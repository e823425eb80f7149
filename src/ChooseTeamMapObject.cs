/*
 * Acts as a one-shot trigger. The first car to enter sets m_triggered, and tutorial AI cars are
 * created at the first two tutorial spawners only if that car is the local player. A non-player
 * car entering first still uses up the trigger.
 */
using UnityEngine;

public class ChooseTeamMapObject : MonoBehaviour
{
	[SerializeField]
	private UIBlockingMessageManager m_messageManager;
	[SerializeField]
	private UIMenuGenericMessagePopUp m_chooseTeam;

	private bool m_triggered;

	private void OnTriggerEnter(Collider other)
	{
		if (!m_triggered)
		{
			var car = other.gameObject.GetComponent<Car>();
			if (car != null)
			{
				m_triggered = true;
				if (car == Car.LocalPlayerCar)
				{
					for (var i = 0; i < 2; i++)
						Game.Instance.AIManager.CreateTutorialAI(i, Game.Instance.m_AISpawnersTutorial[i].transform);
				}
			}
		}
	}
}
