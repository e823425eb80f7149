// The start. Unity would load the first scene, whose Bootstrap object carries the managers; scenes
// are not written, so this program does the host's part and no more: it builds that object with
// the assets it reads, sets the inspector's fields, then advances frames of the engine stand-in
// until PlayFab has logged in and loaded the account, and prints what the game holds.
using System;
using System.Reflection;
using UnityEngine;

static class Program
{
	static int Main()
	{
		var model = ScriptableObject.CreateInstance<CarMakeAndModel>();
		model.name = "Buggy";
		var models = ScriptableObject.CreateInstance<PropCarMakeModelList>();
		models.m_carDefinitionList.Add(model);

		var bootstrapObject = new GameObject("Bootstrap");
		bootstrapObject.SetActive(false);
		var bootstrap = bootstrapObject.AddComponent<Bootstrap>();
		var playfab = bootstrapObject.AddComponent<PlayfabManager>();
		var inventory = bootstrapObject.AddComponent<InventoryManager>();
		foreach (var manager in new[] { typeof(RewardManager), typeof(AdManager), typeof(Purchaser), typeof(ComboManager), typeof(PhotonManager), typeof(FacebookManager), typeof(MasterPlaylist) })
		{
			bootstrapObject.AddComponent(manager);
		}
		bootstrap.m_carMakeModelList = models;
		inventory.m_carMakeModelList = models;
		typeof(PlayfabManager).GetField("m_titleID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(playfab, "CARCOMBAT");

		bool failed = false;
		GlobalEvents.Listeners += e => failed |= e == GlobalEvents.Events.PLAYFAB_FAILED;
		bootstrapObject.SetActive(true);

		for (int frame = 0; frame < 600 && !playfab.Connected && !failed; frame++)
		{
			EngineHost.Frame(1.0f / 30.0f);
		}
		if (!playfab.Connected)
		{
			Console.WriteLine("Login did not complete: " + playfab.m_connectError);
			return 1;
		}

		Console.WriteLine("Player: " + playfab.PlayFabID);
		Console.WriteLine("Coins: " + playfab.Coins);
		Console.WriteLine("Gems: " + playfab.Gems);
		Console.WriteLine("XP level: " + playfab.XPLevel);
		Console.WriteLine("Cars in the garage: " + inventory.CarList.Count);
		foreach (CarInstanceDefinition car in inventory.CarList)
		{
			Console.WriteLine("  " + car.m_carMakeAndModel.name + " (colour " + car.m_color + ", team " + car.m_team + ")");
		}
		Console.WriteLine("Current car: " + inventory.CurrentCar.m_carMakeAndModel.name);
		return 0;
	}
}
