using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates the computer-driven cars of a match from one car prefab, each with a car from the
/// model list and a team.
/// </summary>
public class AIManager : MonoBehaviour
{
	[SerializeField]
	private Car m_aiCarPrefab;

	/// <summary>
	/// Weapon given to the target AI that CreateWeaponAI makes.
	/// </summary>
	[SerializeField]
	private string m_weaponAIWeapon = "WeaponPeashooter";

	/// <summary>
	/// Number of teams AI cars are shared out among.
	/// </summary>
	[SerializeField]
	private int m_teamCount = 3;

	private List<Car> m_aiCars = new List<Car>();

	/// <summary>
	/// Each AI starts at a random spawner (this object when there are none) on a team in turn.
	/// </summary>
	public void CreateAIPlayers(int count, Car.AIBehaviour behaviour)
	{
		for (int i = 0; i < count; i++)
		{
			Transform spawn = PlayerSpawner.GetRandomSpawner();
			if (spawn == null)
				spawn = transform;
			CreateAI(spawn.position, spawn.rotation, behaviour, m_aiCars.Count % m_teamCount);
		}
	}

	public void CreateTutorialAI(int team, Transform spawn)
	{
		CreateAI(spawn.position, spawn.rotation, Car.AIBehaviour.Drive, team);
	}

	/// <summary>
	/// A standing, armed target at the spawner closest to the local player, on another team.
	/// </summary>
	public void CreateWeaponAI()
	{
		Vector3 position = transform.position;
		int team = 0;
		Car local = Car.LocalPlayerCar;
		if (local != null)
		{
			position = PlayerSpawner.GetClosestPos(local.transform.position);
			if (local.m_carDefinition != null)
				team = (local.m_carDefinition.m_team + 1) % m_teamCount;
		}

		Car car = CreateAI(position, transform.rotation, Car.AIBehaviour.Stop, team);
		car.GiveWeapon(m_weaponAIWeapon);
	}

	private Car CreateAI(Vector3 position, Quaternion rotation, Car.AIBehaviour behaviour, int team)
	{
		Car car = Instantiate(m_aiCarPrefab, position, rotation, null);
		car.gameObject.SetActive(true);
		CarInstanceDefinition definition = new CarInstanceDefinition(Bootstrap.Instance.m_carMakeModelList.Random());
		definition.m_team = team;
		definition.m_playerName = "AI " + (m_aiCars.Count + 1);
		car.UpdateFromGarageInfo(definition);
		car.SetAI(behaviour);
		m_aiCars.Add(car);
		return car;
	}
}
