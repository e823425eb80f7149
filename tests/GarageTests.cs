/*
 * Tests the garage inventory. It covers loading cars and slots from the server inventory, car
 * point values and value bands, and owning, seeing and equipping items. It also covers perks,
 * catalogue and drop-table export, kill counting and parsing stored car definitions. Tests either
 * log in and push items onto the server inventory through Reload, or use an offline
 * Bootstrap(false) and set private fields with Scene.Set. Assets made with Scene.Asset get their
 * fields in code, so every expected number is traced from values set in the test. PlayerPrefs keys
 * and the static achievement list are cleared before and after the tests that use them.
 */
using System.Collections.Generic;
using System.Linq;
using EasyMobile;
using PlayFab;
using PlayFab.AdminModels;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using Group = InventoryManager.ItemGroup;
using Rarity = InventoryManager.Rarity;
using ComponentRarity = InventoryManager.ComponentRarity;

public class GarageTests
{
	// Logs in with the inventory's inspector fields set first, as the scene would hold them.
	static Bootstrap LogIn(Scene scene, System.Action<InventoryManager> inspector)
	{
		// Adapts the setUp callback so callers receive only the InventoryManager.
		return scene.Bootstrap(true, b => inspector(b.InventoryManager));
	}

	// Adds items to the player's server inventory and has the game load the account again.
	static void Reload(Bootstrap bootstrap, params ItemInstance[] items)
	{
		// Items go onto the server copy first; RequestUserData then loads them, and two frames let
		// the reply arrive.
		PlayFabClientAPI.CurrentPlayer.Inventory.AddRange(items);
		bootstrap.PlayfabManager.RequestUserData();
		Scene.Frames(2);
	}

	/// <summary>
	/// Builds a CAR item with a Buggy body; passing null for facade leaves the Facade key out,
	/// which the broken-item test relies on.
	/// </summary>
	static ItemInstance CarItem(string id, string custom, string facade = "0,0,0")
	{
		var data = new Dictionary<string, string> { { "Body", "Buggy,0,0" }, { "Custom", custom } };
		if (facade != null)
			data["Facade"] = facade;
		return new ItemInstance { ItemId = "CAR", ItemInstanceId = id, CustomData = data };
	}

	/// <summary>
	/// Group, rarity and the unlockable flag decide ownership, sort order and catalogue export in
	/// the tests below.
	/// </summary>
	static EquipItemProperties Item(string name, Group group, Rarity rarity, bool unlockable = true)
	{
		var item = Scene.Asset<EquipItemProperties>(name);
		item.m_group = group;
		item.m_rarity = rarity;
		item.m_unlockable = unlockable;
		return item;
	}

	[Fact]
	public void B1_GarageFillsFromInventoryAndSelects()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			InventoryManager garage = bootstrap.InventoryManager;
			// Before any car item loads, the current car is unsaved and its id is empty.
			Assert.Equal("", garage.CurrentCar.m_playfabID);
			string selected = null;
			PlayFabClientAPI.RegisterCloudScript("selectCar", p => { selected = (string)p["Car"]; return new { success = true }; });
			// SelectedCar in read-only data makes C2 current once the reload lands, and with a car
			// loaded DoneTutorial is expected true.
			PlayFabClientAPI.CurrentPlayer.ReadOnlyData["SelectedCar"] = "C2";
			Reload(bootstrap, CarItem("C1", "3,0,-1,-1"), CarItem("C2", "7,1,-1,-1,1,0,0,2,0"));

			Assert.Equal(new[] { "C1", "C2" }, garage.CarList.Select(c => c.m_playfabID));
			Assert.Equal("C2", garage.CurrentCar.m_playfabID);
			Assert.Equal(2, garage.Find("C2").m_team);
			// C1's Custom string starts with 3, which comes back as its colour.
			Assert.Equal(3, garage.Find("C1").m_color);
			Assert.True(bootstrap.PlayfabManager.DoneTutorial);

			// After C2 is removed, DriveFirstCar falls back to C1 and sends its id to the
			// selectCar cloud script.
			garage.RemoveCar("C2");
			garage.DriveFirstCar();
			Scene.Frames(2);
			Assert.Equal("C1", garage.CurrentCar.m_playfabID);
			Assert.Equal("C1", selected);

			var van = Scene.Asset<CarMakeAndModel>("Van");
			bootstrap.m_carMakeModelList.m_carDefinitionList.Add(van);
			// RollRandomCar is expected to build an unsaved Van, with an empty id and a colour
			// index from 0 to 34.
			garage.RollRandomCar();
			Assert.Same(van, garage.CurrentCar.m_carMakeAndModel);
			Assert.Equal("", garage.CurrentCar.m_playfabID);
			Assert.InRange(garage.CurrentCar.m_color, 0, 34);
		}
	}

	[Fact]
	public void B1_BrokenCarItemIsScrappedNotLoaded()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			string scrapped = null;
			PlayFabClientAPI.RegisterCloudScript("scrapCar", p => { scrapped = (string)p["Car"]; return new { success = true, XPLevel = 1, XPCurrent = 0 }; });
			// A CAR item without a Facade entry is sent to scrapCar by its instance id, is never
			// added to the garage, and leaves the current car unsaved.
			Reload(bootstrap, CarItem("C1", "0,0,-1,-1", null));
			Scene.Frames(2);

			Assert.Equal("C1", scrapped);
			Assert.Null(bootstrap.InventoryManager.Find("C1"));
			Assert.Equal("", bootstrap.InventoryManager.CurrentCar.m_playfabID);
		}
	}

	[Fact]
	public void B2_CarValueFromPointsOrStoredRarity()
	{
		using (var scene = new Scene())
		{
			InventoryManager garage = scene.Bootstrap(false).InventoryManager;
			var model = Scene.Asset<CarMakeAndModel>("Buggy");
			model.m_points = 10;
			model.m_bodyData.Add(new CarMakeAndModel.BodyData { m_rarity = ComponentRarity.Common });
			var option = new CarMakeAndModel.ComponentList();
			option.m_components.Add(new CarMakeAndModel.ComponentOption { m_rarity = ComponentRarity.Rare });
			model.m_components.Add(option);
			model.m_components.Add(new CarMakeAndModel.ComponentList());
			InventoryManager.PointValueList points = garage.m_pointsValues;
			points.m_pointsBody.m_pointsCommon = 2;
			points.m_pointsSuspension.m_pointsSpecial = 3;
			points.m_pointsComponents = new[] { new InventoryManager.PointValueValues { m_pointsRare = 6 }, new InventoryManager.PointValueValues { m_pointsNone = 1 } };
			points.m_pointsWindshield.m_pointsRare = 5;
			garage.m_windshieldColors.Add(new InventoryManager.WindshieldColor { m_rarity = ComponentRarity.Rare });
			garage.m_ownerDirtinessMap = new[] { new InventoryManager.OwnerMapItem { m_points = 4 } };
			// Value bands begin at 0, 20, 30 and 40 points.
			garage.m_carValues = new[] { 0, 20, 30, 40 }.Select(p => new InventoryManager.CarValue { m_minPoints = p }).ToArray();
			var car = new CarInstanceDefinition(model) { m_suspension = 1 };
			// Suspension 1 is scored with the Special value, and component 0 picks the Rare
			// option.
			car.m_components[0] = 0;

			// Model 10 + Common body 2 + suspension 3 + Rare first component 6 + empty second list
			// scoring None 1 + Rare windshield 5 + owner entry 4 = 31, which falls in the band
			// starting at 30, index 2.
			Assert.Equal(10 + 2 + 3 + 6 + 1 + 5 + 4, garage.GetPointsForCar(car));
			Assert.Same(garage.m_carValues[2], garage.CarValueInstance(car));
			// A stored rarity of L takes precedence over the 31 points and picks the top band.
			car.m_rarity = "L";
			Assert.Same(garage.m_carValues[3], garage.CarValueInstance(car));
			Assert.Equal("S", InventoryManager.RarityToChar(ComponentRarity.Special));
		}
	}

	[Fact]
	public void B3_SlotsFromTitleDataAndBoughtSlots()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			InventoryManager garage = bootstrap.InventoryManager;
			// One SLOT item with 2 remaining uses adds 2 slots to the base of 3, under a cap of
			// 10.
			Reload(bootstrap, new ItemInstance { ItemId = "SLOT", ItemInstanceId = "S1", RemainingUses = 2 });

			Assert.Equal(3 + 2, garage.CarSlots);
			Assert.Equal(10, garage.MaxSlots);
			// The next slot costs 20 plus 10 per extra slot: 40 with 2 extra, then 50 once
			// AddExtraSlot brings the total to 6.
			Assert.Equal(20 + 2 * 10, garage.NextSlotPrice);
			garage.AddExtraSlot();
			Assert.Equal(6, garage.CarSlots);
			Assert.Equal(20 + 3 * 10, garage.NextSlotPrice);
		}
	}

	[Fact]
	public void B4_ItemsOwnedSeenAndEquipped()
	{
		// These keys live in PlayerPrefs, so they are cleared before the scene starts and again in
		// finally to keep runs independent.
		string[] keys = { "Seen.Wheels.Wheel 1", "Seen.Wheels.W2", "Seen.Aerials.A1", "EquippedAerial" };
		foreach (string key in keys)
			PlayerPrefs.DeleteKey(key);
		using (var scene = new Scene())
		{
			var basic = Item("Wheel 1", Group.Wheels, Rarity.Common, false);
			var rare = Item("W2", Group.Wheels, Rarity.Rare);
			var aerial = Item("A1", Group.Aerials, Rarity.Special);
			InventoryManager garage = LogIn(scene, g =>
			{
				Scene.Set(g, "m_wheelItems", new List<EquipItemProperties> { basic, rare });
				Scene.Set(g, "m_aerialItems", new List<EquipItemProperties> { aerial });
				// basic is on the always-give list, so it is owned from login and not new; rare
				// starts unowned, new and not equippable.
				Scene.Set(g, "m_alwaysGiveList", new List<EquipItemProperties> { basic });
			}).InventoryManager;
			try
			{
				Assert.True(garage.HasItem(basic));
				Assert.False(garage.IsNew(basic));
				Assert.True(garage.IsNew(rare));
				Assert.False(garage.EquipItem(rare));
				// The expected order changes from basic, rare to rare, basic once W2 is owned.
				Assert.Equal(new[] { basic, rare }, garage.GetItemListSorted(Group.Wheels));

				garage.AddItem("W2");
				Assert.Equal(new[] { rare, basic }, garage.GetItemListSorted(Group.Wheels));
				Assert.True(garage.HasAllItemGroup(Group.Wheels));
				// Equipping stores rare's position 1 in the wheel list on the car and records the
				// item as seen under Seen.Wheels.W2.
				Assert.True(garage.EquipItem(rare));
				Assert.Equal(1, garage.CurrentCar.m_wheels);
				Assert.True(garage.IsEquipped(rare));
				Assert.False(garage.IsNew(rare));
				Assert.Equal(1, PlayerPrefs.GetInt("Seen.Wheels.W2"));

				garage.AddItem(garage.FromID("A1"));
				Assert.True(garage.EquipItem(aerial));
				// Unequipping a group stores -1 for that slot on the car.
				garage.UnequipItem(Group.Aerials);
				Assert.False(garage.IsEquipped(aerial));
				Assert.Equal(-1, garage.CurrentCar.m_aerial);
				// Random is expected to return one of the unlockable items, never the
				// non-unlockable basic wheel.
				Assert.Contains(garage.Random(), new[] { rare, aerial });
			}
			finally
			{
				foreach (string key in keys)
					PlayerPrefs.DeleteKey(key);
			}
		}
	}

	[Fact]
	public void B5_PerksByNameAndCategory()
	{
		using (var scene = new Scene())
		{
			InventoryManager garage = scene.Bootstrap(false).InventoryManager;
			var perks = new[] { "Ram", "Magnet", "Spikes" }.Select(n => Scene.Asset<PerkDefinition>(n)).ToList();
			// Only Magnet is moved to Bonus; Ram and Spikes keep their default category, which the
			// Attack JSON below shows.
			perks[1].m_category = PerkDefinition.Category.Bonus;
			Scene.Set(garage, "m_perks", perks);

			Assert.Same(perks, garage.Perks);
			Assert.Same(perks[1], garage.GetPerk("Magnet"));
			Assert.Null(garage.GetPerk("Nitro"));
			// GetPerkJSON joins quoted names with a comma and space, and a category with no perks
			// gives an empty string.
			Assert.Equal("\"Ram\", \"Spikes\"", garage.GetPerkJSON(PerkDefinition.Category.Attack));
			Assert.Equal("", garage.GetPerkJSON(PerkDefinition.Category.Style));
		}
	}

	[Fact]
	public void B6_CatalogueAndDropTables()
	{
		using (var scene = new Scene())
		{
			InventoryManager garage = scene.Bootstrap(false).InventoryManager;
			// Of these four items, the catalogue below is expected to hold only W2 and H1.
			Scene.Set(garage, "m_wheelItems", new List<EquipItemProperties> { Item("Wheel 1", Group.Wheels, Rarity.Rare, false), Item("W2", Group.Wheels, Rarity.Rare) });
			Scene.Set(garage, "m_hornItems", new List<EquipItemProperties> { Item("Horn0", Group.Horns, Rarity.Rare), Item("H1", Group.Horns, Rarity.Common) });
			var van = Scene.Asset<CarMakeAndModel>("Van");
			van.m_weighting = 7;
			van.m_allowRare = true;
			van.m_rarity = ComponentRarity.Rare;
			van.m_shopCategory = CarMakeAndModel.ShopCategory.RARE;
			var hidden = Scene.Asset<CarMakeAndModel>("Hidden");
			hidden.m_allowRare = true;
			// Hidden is flagged to be left out of uploads, so it adds no node to any table.
			hidden.m_ignoreAndDontUpload = true;
			garage.m_carMakeModelList.m_carDefinitionList.AddRange(new[] { van, hidden });

			Assert.Equal(new[] { "W2", "H1" }, garage.GetPlayfabCatalogItems().Select(i => i.ItemId));
			var table = new RandomResultTable();
			garage.AddCarsToPlayfabTable(ComponentRarity.Rare, table);
			garage.AddCarsToPlayfabTable(Rarity.Rare, table);
			garage.AddCarsToPlayfabTable(CarMakeAndModel.ShopCategory.RARE, table);
			garage.AddPartsToPlayfabTable(Rarity.Rare, table);
			// Van enters with its weighting 7 when matched by component rarity or item rarity, and
			// with weight 100 when matched by shop category; the rare part W2 has weight 1.
			Assert.Equal(new[] { "CAR_Van:7", "CAR_Van:7", "CAR_Van:100", "W2:1" }, table.Nodes.Select(n => n.ResultItem + ":" + n.Weight));
		}
	}

	[Fact]
	public void B7_KillsCountAfterTheTutorial()
	{
		// The achievement list is static, so it is cleared on both sides of the test.
		GameServices.UnlockedAchievements.Clear();
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			RewardManager rewards = bootstrap.RewardManager;
			var victim = new CarInstanceDefinition(bootstrap.m_carMakeModelList.m_carDefinitionList[0]);
			// Before any car has loaded, the tutorial is not done and kills are not recorded.
			rewards.AddCarKilled(victim);
			Assert.Empty(rewards.Killed);

			// Loading a car item completes the tutorial; from then on kills count, and the fifth
			// unlocks CAPABLE_CRUSHER while the first four do not.
			Reload(bootstrap, CarItem("C1", "0,0,-1,-1"));
			for (int i = 0; i < 4; i++)
				rewards.AddCarKilled(victim);
			Assert.Empty(GameServices.UnlockedAchievements);
			rewards.AddCarKilled(victim);
			Assert.Equal(5, rewards.Killed.Count);
			Assert.Contains(Achievement.CAPABLE_CRUSHER, GameServices.UnlockedAchievements);

			rewards.Killer = bootstrap.m_killerDefinition = victim;
			rewards.CoinReward = rewards.XPReward = 10;
			// Clear resets the kill list, the killer on both the reward manager and Bootstrap, and
			// both rewards.
			rewards.Clear();
			Assert.Empty(rewards.Killed);
			Assert.Null(rewards.Killer);
			Assert.Null(bootstrap.m_killerDefinition);
			Assert.Equal(0, rewards.CoinReward + rewards.XPReward);
		}
		GameServices.UnlockedAchievements.Clear();
	}

	[Fact]
	public void B8_StoredCarParsesItsDefinition()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			CarMakeAndModel buggy = bootstrap.m_carMakeModelList.m_carDefinitionList[0];
			// Two component lists let both component indices in the definition be read.
			buggy.m_components.Add(new CarMakeAndModel.ComponentList());
			buggy.m_components.Add(new CarMakeAndModel.ComponentList());
			var stored = Scene.Asset<StoredCar>("Showroom");
			// Fields are separated by commas and colon-joined groups; the asserts below show which
			// field each value lands in, ending with the perk names.
			stored.m_definition = "Buggy,1,0,R:2:5,0,-1,3,4,0,0,1,2:0,0,-1,6,7:Ram,Magnet";
			CarInstanceDefinition car = stored.CarInstanceDefinition;

			Assert.Same(buggy, car.m_carMakeAndModel);
			Assert.Equal("R", car.m_rarity);
			Assert.Equal(new[] { 1, 2, -1 }, new[] { car.m_body, car.m_components[0], car.m_components[1] });
			Assert.Equal(new[] { 5, -1, 3, 4, 1, 2 }, new[] { car.m_color, car.m_aerial, car.m_decal, car.m_garageIndex, car.m_team, car.m_horn });
			Assert.Equal(new[] { 0, 6, 7 }, new[] { car.m_owners, car.m_namePart1, car.m_namePart2 });
			Assert.Equal(new[] { "Ram", "Magnet" }, car.m_perks);
		}
	}

	[Fact]
	public void B9_BakeReadsPaintColoursFromTheGradient()
	{
		using (new Scene())
		{
			var visual = Scene.Asset<PropCarVisual>("Visual");
			visual.m_BRDFGradient = new Texture2D(2, 64);
			visual.m_BRDFGradient.SetPixel(1, 32, Color.red);
			visual.m_BRDFGradient.SetPixel(1, 60, Color.blue);
			visual.m_BRDFCount = 2;
			// With a count of 2 and two paint entries, Bake fills both. Entry 1 is expected to
			// read red and blue from the pixels set in column 1, and entry 0 reads all-zero.
			visual.m_paintInfo = new[] { new PropCarVisual.PaintInfo(), new PropCarVisual.PaintInfo() };
			visual.Bake();

			Assert.Equal(Color.red, visual.m_paintInfo[1].m_backingColor);
			Assert.Equal(Color.blue, visual.m_paintInfo[1].m_backingColor2);
			Assert.Equal(new Color(0, 0, 0, 0), visual.m_paintInfo[0].m_backingColor);
		}
	}
}
