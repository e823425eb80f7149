/*
 * Exercises menu UI components inside a Scene harness. Each test builds objects with scene.Add or
 * scene.New and links them into private fields by name through Scene.Set, as the inspector would.
 * It then activates them, advances time with Scene.Frames and reads results back through Scene.Get
 * or public members. Player data is seeded through the bootstrap's PlayfabManager, PlayerPrefs and
 * CarsFound. Most components are created inactive so that their enable-time code sees every linked
 * field. Static state such as ShownProgress and PlayerPrefs keys outlives each disposed Scene, so
 * tests clear it by hand before and after use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using EasyMobile;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	// A new object carrying T, set into owner's field of that name, as the inspector would link it.
	static T Part<T>(Scene scene, object owner, string field, bool active = true) where T : Component
	{
		// The new object takes the field's name, so a clone shows up later as, for example,
		// "m_loadingScreen(Clone)", which D5 matches on.
		T part = scene.Add<T>(field, active);
		Scene.Set(owner, field, part);
		return part;
	}

	/// <summary>
	/// Same linking as Part, for fields that hold a bare GameObject rather than a component.
	/// </summary>
	static GameObject Obj(Scene scene, object owner, string field, bool active = true)
	{
		GameObject go = scene.New(field, active);
		Scene.Set(owner, field, go);
		return go;
	}

	// The player's car history as the server stores it, read back through UpdateStatistics.
	static void CarsFound(Bootstrap bootstrap, string cars)
	{
		// The value is a JSON object whose "C" array holds per-model counts, such as {"Buggy":3}.
		// Setting it alone changes nothing: the UpdateStatistics call below makes the manager read
		// it back.
		PlayFabClientAPI.CurrentPlayer.UserData["Cars"] = "{\"C\":[" + cars + "]}";
		bootstrap.PlayfabManager.UpdateStatistics(ok => { });
		// Two frames give the statistics callback time to land before any tile or grid reads the
		// counts.
		Scene.Frames(2);
	}

	// Progress the tiles last showed, kept across screens for the session.
	static IDictionary ShownProgress
	{
		// The private static field is read by reflection. Being static, it survives Scene
		// disposal, so a tile's remembered progress would leak into the next test unless it is
		// cleared.
		get { return (IDictionary)typeof(UICarBuyButton).GetField("m_currentProgress", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
	}

	// A category tile with its parts linked, inactive, sharing one unlock manager.
	static UICarBuyButton Tile(Scene scene, UIGetPrice.ItemID item, UICategoryUnlockManager manager = null)
	{
		// Passing in the manager of an earlier tile lets two tiles share it, which the
		// previous-category test needs.
		manager = manager ?? scene.Add<UICategoryUnlockManager>("Unlocks");
		// The tile is created inactive so that every field below is linked before its enable logic
		// runs.
		var tile = scene.Add<UICarBuyButton>("Tile " + item, false);
		Scene.Set(tile, "m_itemID", item);
		Scene.Set(tile, "m_unlockManager", manager);
		Part<Button3D>(scene, tile, "m_button3D");
		foreach (string image in new[] { "m_priceBacking", "m_currencyIcon", "m_overlay" })
			Part<Image>(scene, tile, image);
		foreach (string text in new[] { "m_priceText", "m_headingText", "m_unlockText", "m_progressText" })
			Part<Text>(scene, tile, text);
		foreach (string go in new[] { "m_lock", "m_schwing", "m_unlockedDescription", "m_lockedDescription", "m_padlockPreGlow", "m_padlockExplode" })
			Obj(scene, tile, go);
		// The progress bar's object also gets a RectTransform.
		Part<Image>(scene, tile, "m_progressBar").gameObject.AddComponent<RectTransform>();
		// The fill particle and padlock effects node are linked as Transforms, not components.
		Scene.Set(tile, "m_barFillPFX", scene.Add<ParticleSystem>("Fill").transform);
		Scene.Set(tile, "m_padlockEffectsNode", scene.New("Effects").transform);
		Scene.Set(tile, "m_HeaderItems", new[] { scene.Add<Image>("Header") });
		Scene.Set(tile, "m_progressBarAnimateCurve", AnimationCurve.Linear(0, 0, 1, 1));
		Part<UICameraShakeable>(scene, tile, "m_cam");
		// The camera shake asset is a fresh ScriptableObject with default values.
		Scene.Set(tile, "m_cameraShake", ScriptableObject.CreateInstance<ForceEffect>());
		return tile;
	}

	[Fact]
	public void D1_CategoryTileTicksUpAndBreaksPadlock()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// Three Buggy cars are found. Together with the unlock key, the tile is expected to
			// open at 2/3 and tick up to full.
			CarsFound(bootstrap, "{\"Buggy\":3}");
			PlayerPrefs.SetInt("UnlockCat_CHESTCAR2V3", 1);

			UICarBuyButton tile = Tile(scene, UIGetPrice.ItemID.CHESTCAR2V3);
			// The dictionary is cleared after the tile is built but before it is activated, so no
			// earlier progress is remembered.
			ShownProgress.Clear();
			Button3D button = Scene.Get<Button3D>(tile, "m_button3D");
			GameObject padlock = Scene.Get<GameObject>(tile, "m_lock");
			GameObject schwing = Scene.Get<GameObject>(tile, "m_schwing");
			Image bar = Scene.Get<Image>(tile, "m_progressBar");
			tile.gameObject.SetActive(true);
			Text progress = Scene.Get<Text>(tile, "m_progressText");
			Assert.True(padlock.activeSelf);
			Assert.True(button.isDisabled);
			// Two thirds is compared to three decimal places because the fill is a float.
			Assert.Equal(2 / 3f, bar.fillAmount, 3);
			Assert.Equal("1 more to go", progress.text);

			// 150 frames cover the bar animation and the padlock break. Afterwards the count reads
			// zero, the lock is hidden, the schwing effect is shown and the button is enabled.
			Scene.Frames(150);
			Assert.Equal(1f, bar.fillAmount);
			Assert.Equal("0 more to go", progress.text);
			Assert.False(padlock.activeSelf);
			Assert.True(schwing.activeSelf);
			Assert.False(button.isDisabled);
			Assert.False(tile.UnlockPending);
			// The dictionary is cleared again because the static progress would otherwise carry
			// into other tests.
			ShownProgress.Clear();
		}
	}

	[Fact]
	public void D1_LockedTileTicksUpOnReturnAndWaitsForPreviousCategory()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// The added RARE model lets the rare tile count a found Racer.
			var racer = ScriptableObject.CreateInstance<CarMakeAndModel>();
			racer.name = "Racer";
			racer.m_shopCategory = CarMakeAndModel.ShopCategory.RARE;
			bootstrap.InventoryManager.m_carMakeModelList.m_carDefinitionList.Add(racer);
			// Two Buggies and one Racer: the common tile is one short, and the rare tile has a
			// car.
			CarsFound(bootstrap, "{\"Buggy\":2,\"Racer\":1}");
			ShownProgress.Clear();
			UICarBuyButton common = Tile(scene, UIGetPrice.ItemID.CHESTCAR2V3);
			// The rare tile shares the common tile's unlock manager.
			UICarBuyButton rare = Tile(scene, UIGetPrice.ItemID.CHESTCAR3V3, Scene.Get<UICategoryUnlockManager>(common, "m_unlockManager"));
			// With the common tile as its prerequisite, the rare tile is expected to show an empty
			// bar and "3 more to go" despite the found Racer, because the common tile is still
			// locked.
			Scene.Set(rare, "m_previousRequirement", common);
			Image bar = Scene.Get<Image>(common, "m_progressBar");

			common.gameObject.SetActive(true);
			rare.gameObject.SetActive(true);
			Assert.Equal(2 / 3f, bar.fillAmount, 3);
			Assert.True(Scene.Get<GameObject>(common, "m_lock").activeSelf);
			Assert.Equal(0f, Scene.Get<Image>(rare, "m_progressBar").fillAmount);
			Assert.Equal("3 more to go", Scene.Get<Text>(rare, "m_progressText").text);

			// The tile is deactivated before the count is raised, so reactivating it reruns its
			// setup with the new statistics.
			common.gameObject.SetActive(false);
			CarsFound(bootstrap, "{\"Buggy\":3,\"Racer\":1}");
			common.gameObject.SetActive(true);
			// The lock is already gone on return, but the bar resumes from the remembered 2/3 and
			// only reaches 1 after 60 frames.
			Assert.False(Scene.Get<GameObject>(common, "m_lock").activeSelf);
			Assert.Equal(2 / 3f, bar.fillAmount, 3);
			Scene.Frames(60);
			Assert.Equal(1f, bar.fillAmount);
			ShownProgress.Clear();
		}
	}

	[Fact]
	public void D2_SalePodiumSpinsAndSwapsCars()
	{
		using (var scene = new Scene())
		{
			scene.Bootstrap();
			var controller = scene.Add<UIRewardController>("Rewards");
			Car prefab = Part<Car>(scene, controller, "m_carPrefab", false);
			Scene.Set(prefab, "m_forUI", true);
			var cars = new StoredCar[3];
			for (int i = 0; i < cars.Length; i++)
			{
				cars[i] = ScriptableObject.CreateInstance<StoredCar>();
				// The stored cars differ only by i, which the assertions read back as m_color.
				// Colours 0, 1 and 2 therefore identify which car a spot holds.
				cars[i].m_definition = "Buggy,0,0::" + i + ",0,-1,-1:0,0,0";
			}
			var podium = scene.Add<UICarSalePodium>("Podium", false);
			// The podium spins about the up axis at m_rate, and swaps take m_transitionTime with a
			// linear curve.
			Scene.Set(podium, "m_axis", Vector3.up);
			Scene.Set(podium, "m_rate", 90f);
			Scene.Set(podium, "m_carToLoad", cars);
			Scene.Set(podium, "m_transitionTime", 0.5f);
			Scene.Set(podium, "m_transitionCurve", AnimationCurve.Linear(0, 0, 1, 1));
			var spots = new UILoadDisplayCar[2];
			for (int i = 0; i < 2; i++)
			{
				spots[i] = Part<UILoadDisplayCar>(scene, podium, "m_displayCar" + (i + 1));
				Scene.Set(spots[i], "m_rewardController", controller);
			}

			podium.gameObject.SetActive(true);
			int first = Scene.Get<Car>(spots[0], "m_car").m_carDefinition.m_color;
			// The second spot starts on the next car in the cycle. For example, if first is 2, the
			// second spot shows 0.
			Assert.Equal((first + 1) % 3, Scene.Get<Car>(spots[1], "m_car").m_carDefinition.m_color);

			// Thirty frames in, the second spot is mid-swap, shown by a scale below 1.
			Scene.Frames(30);
			Assert.True(spots[1].transform.localScale.x < 1);
			Scene.Frames(30);
			// After 60 frames the podium has turned to 20 degrees about y, and the swap is done at
			// full scale.
			Assert.Equal(20f, podium.transform.localRotation.eulerAngles.y, 1);
			Assert.Equal(Vector3.one, spots[1].transform.localScale);
			Assert.Equal(first, Scene.Get<Car>(spots[0], "m_car").m_carDefinition.m_color);
			// The first spot keeps its car while the second advances one more. If first is 0, the
			// second spot goes from 1 to 2.
			Assert.Equal((first + 2) % 3, Scene.Get<Car>(spots[1], "m_car").m_carDefinition.m_color);
		}
	}

	[Fact]
	public void D3_CarsFoundGridHeadingAndRatio()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// Only Buggy is found.
			CarsFound(bootstrap, "{\"Buggy\":1}");
			var list = ScriptableObject.CreateInstance<PropCarMakeModelList>();
			foreach (string name in new[] { "Truck", "Ghost", "Buggy" })
			{
				var model = ScriptableObject.CreateInstance<CarMakeAndModel>();
				model.name = model.m_localisationName = name;
				// Ghost is flagged to be ignored, so the total is 2. One found out of two gives
				// the heading "1/2" and a ratio of 0.5.
				model.m_ignoreAndDontUpload = name == "Ghost";
				list.m_carDefinitionList.Add(model);
			}
			var found = scene.Add<UICarsUnlocked>("Found", false);
			Scene.Set(found, "m_makeList", list);
			var locked = new Material(Shader.Find("Grey"));
			var unlocked = new Material(Shader.Find("Colour"));
			Scene.Set(found, "m_lockedMaterial", locked);
			Scene.Set(found, "m_unlockedMaterial", unlocked);
			Text heading = Part<Text>(scene, found, "m_heading");
			Transform grid = scene.New("Grid").transform;
			// The logo is a template sitting as the grid's first child, with a nested Brand image.
			// The test expects it hidden and one copy added per counted model, which makes three
			// children.
			GameObject logo = Obj(scene, found, "m_carLogo");
			logo.AddComponent<Image>();
			logo.transform.SetParent(grid, false);
			new GameObject("Brand").AddComponent<Image>().transform.SetParent(logo.transform, false);

			found.gameObject.SetActive(true);
			Assert.Equal("Cars Found 1/2", heading.text);
			Assert.Equal(0.5f, found.m_completionRatio);
			Assert.Equal(3, grid.childCount);
			Assert.False(logo.activeSelf);
			// The Image read here is each copy's own Image, not its Brand child's. One copy gets
			// the unlocked material and the other the locked one.
			Assert.Same(unlocked, grid.GetChild(1).GetComponent<Image>().material);
			Assert.Same(locked, grid.GetChild(2).GetComponent<Image>().material);
		}
	}

	[Fact]
	public void D4_GemCounterFollowsClosestGemAndShowsCount()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// The daily gem record is keyed by today's UTC date as a yyyyMMdd integer, with 2 of 5
			// gems. The counter text is expected to read "2/5".
			bootstrap.PlayfabManager.SetDailyGems(int.Parse(System.DateTime.UtcNow.ToString("yyyyMMdd")), 2, 5);
			var master = scene.Add<SmashableMaster>("Smashables");
			// A single smashable, left at the origin, is marked as the gem spawner the counter
			// tracks.
			master.m_smashables = new[] { scene.Add<Smashable>("Gem prop") };
			master.MarkGemSpawner(0);
			Car player = scene.Add<Car>("Player", false);
			Scene.Set(player, "m_isLocalPlayer", true);
			// The player is placed 5 units from the origin in the XZ plane.
			player.transform.position = new Vector3(3, 0, 4);
			player.gameObject.SetActive(true);

			var counter = scene.Add<UIGemCounter>("Counter", false);
			Image backing = Part<Image>(scene, counter, "m_backing");
			Image bar = Part<Image>(scene, counter, "m_bar");
			Text text = Part<Text>(scene, counter, "m_text");
			Scene.Set(counter, "m_distance", new MinMax { Min = 0, Max = 100 });
			Scene.Set(counter, "m_alpha", new MinMax { Min = 0, Max = 1 });
			Scene.Set(counter, "m_pulseSpeed", new MinMax { Min = 1, Max = 1 });
			// The alpha curve is flat at 1 and the pulse speed is fixed at 1. The test expects the
			// backing alpha to equal the bar fill.
			Scene.Set(counter, "m_alphaCurve", AnimationCurve.Linear(0, 1, 10, 1));
			counter.gameObject.SetActive(true);

			Scene.Frames(2);
			// At distance 5 both the fill and the backing alpha are expected at 0.75.
			Assert.Equal(0.75f, bar.fillAmount, 3);
			Assert.Equal(0.75f, backing.color.a, 3);
			Assert.Equal("2/5", text.text);

			// At distance 20 the counter is expected to fade fully: zero fill and zero alpha.
			player.transform.position = new Vector3(20, 0, 0);
			Scene.Frames(1);
			Assert.Equal(0f, bar.fillAmount);
			Assert.Equal(0f, backing.color.a);
		}
	}

	[Fact]
	public void D5_GemTutorialShowsOnceWithGemsElseJoinsRoom()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// The key is deleted so the tutorial counts as unseen.
			PlayerPrefs.DeleteKey("GemTutorial2");
			var tutorial = scene.Add<UIGemTutorial>("GemTutorial");
			var messages = Part<UIBlockingMessageManager>(scene, tutorial, "m_messages");
			messages.m_gemTutorial = scene.Add<UIMenuGenericMessagePopUp>("Gem popup", false);
			var start = Part<UIStartGame>(scene, tutorial, "m_startGame");
			start.m_messageManager = messages;
			Part<UIMenuGenericMessagePopUp>(scene, start, "m_loadingScreen", false);
			var shown = Scene.Get<List<UIMenuGenericMessagePopUp>>(messages, "m_messages");

			// With no gems, Check skips the tutorial. It shows a loading screen clone, joins a
			// room and leaves the key unset.
			tutorial.Check();
			Assert.Equal("m_loadingScreen(Clone)", shown[0].name);
			Assert.True(PhotonNetwork.inRoom);
			Assert.False(PlayerPrefs.HasKey("GemTutorial2"));

			// With one gem, the first Check shows the gem popup. The second Check goes to the
			// loading screen, so the popup is shown once.
			bootstrap.PlayfabManager.SetCurrency("GM", 1);
			tutorial.Check();
			Assert.Equal("Gem popup(Clone)", shown[1].name);
			tutorial.Check();
			Assert.Equal("m_loadingScreen(Clone)", shown[2].name);
			// The key is removed again because PlayerPrefs outlives the scene.
			PlayerPrefs.DeleteKey("GemTutorial2");
		}
	}

	[Fact]
	public void D6_RewardAmountLabel()
	{
		using (var scene = new Scene())
		{
			scene.Bootstrap();
			var coins = scene.Add<UIGetRewardAmount>("Coins", false);
			Text coinsText = Part<Text>(scene, coins, "m_text");
			Scene.Set(coins, "m_loc", "You got coins");
			Scene.Set(coins, "m_id", "COINPACK1");
			var gems = scene.Add<UIGetRewardAmount>("Gems", false);
			Text gemsText = Part<Text>(scene, gems, "m_text");
			Scene.Set(gems, "m_id", "STARTERPACK");
			Scene.Set(gems, "m_currencySpecific", "GM");

			coins.gameObject.SetActive(true);
			gems.gameObject.SetActive(true);
			// The loc text is expected to become "You got 1,000 coins!", with the pack's amount
			// formatted with a thousands separator.
			Assert.Equal("You got 1,000 coins!", coinsText.text);
			// Restricting the label to GM makes it show only that currency's amount, as "+50".
			Assert.Equal("+50", gemsText.text);
		}
	}

	[Fact]
	public void D7_TutorialCarButtonWhileTutorialJoinPending()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			var buttons = scene.Add<UIGetTutorialCar>("Buttons", false);
			GameObject real = Obj(scene, buttons, "m_realButton");
			GameObject tutorial = Obj(scene, buttons, "m_tutorialButton", false);
			GameObject back = Obj(scene, buttons, "m_backButton");

			// While a tutorial join is pending (team 1), only the tutorial button shows, and the
			// real and back buttons are hidden.
			bootstrap.m_tutorialJoinTeam = 1;
			buttons.gameObject.SetActive(true);
			Assert.True(tutorial.activeSelf);
			Assert.False(real.activeSelf);
			Assert.False(back.activeSelf);

			// The object is deactivated before the value changes, so reactivating it reruns the
			// check. At -1 the visibility is reversed.
			buttons.gameObject.SetActive(false);
			bootstrap.m_tutorialJoinTeam = -1;
			buttons.gameObject.SetActive(true);
			Assert.False(tutorial.activeSelf);
			Assert.True(real.activeSelf);
			Assert.True(back.activeSelf);
		}
	}

	[Fact]
	public void D8_StorePageSupportMailAndLinks()
	{
		// Application.platform is static and set by the test, so it is saved here and restored
		// below.
		RuntimePlatform platform = Application.platform;
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			Scene.Set(bootstrap, "m_androidStoreURL", "market://details?id=game");
			Scene.Set(bootstrap, "m_iosStoreURL", "itms-apps://game");
			var store = scene.Add<UIGoToStore>("Store");
			Application.platform = RuntimePlatform.IPhonePlayer;
			// Go opens the store URL matching the current platform, recorded in LastOpenedURL.
			store.Go();
			Assert.Equal("itms-apps://game", Application.LastOpenedURL);
			Application.platform = RuntimePlatform.Android;
			store.Go();
			Assert.Equal("market://details?id=game", Application.LastOpenedURL);
			Application.platform = platform;

			var url = scene.Add<UIGoToURL>("Support");
			Scene.Set(url, "m_email", "help@example.com");
			Scene.Set(url, "m_subject", "My car");
			// Before a nickname is set, the subject prefix is empty, leaving ":%20My%20car".
			// Spaces are percent-encoded as %20.
			url.GoToURL();
			Assert.StartsWith("mailto:help@example.com?subject=:%20My%20car&body=", Application.LastOpenedURL);
			// Setting the nickname and waiting two frames makes the subject start with "Ace".
			bootstrap.PlayfabManager.AttemptSetNickname("Ace", (name, ok) => { });
			Scene.Frames(2);
			url.GoToURL();
			Assert.StartsWith("mailto:help@example.com?subject=Ace:%20My%20car&body=", Application.LastOpenedURL);
			// The mail body is expected to carry the player's PlayFab ID.
			Assert.Contains("Player%20ID:%20" + bootstrap.PlayfabManager.PlayFabID, Application.LastOpenedURL);

			// SimpleLink opens the given URL unchanged.
			url.SimpleLink("https://example.com/terms");
			Assert.Equal("https://example.com/terms", Application.LastOpenedURL);
		}
	}

	[Fact]
	public void D9_HeadStartOfferBoughtWithCoinsOrAd()
	{
		using (var scene = new Scene())
		{
			PlayfabManager playfab = scene.Bootstrap().PlayfabManager;
			// 120 coins are enough for a 100-coin head start but not for every option.
			playfab.SetCurrency("CN", 120);
			var offer = scene.Add<UIStartPurchase>("Offer", false);
			var buttons = new List<UIHeadStartButton>();
			foreach (var reward in new[] { PlayfabManager.HeadStartRewards.Tokens, PlayfabManager.HeadStartRewards.Weapon, PlayfabManager.HeadStartRewards.Shield })
			{
				var button = scene.Add<UIHeadStartButton>(reward.ToString(), false);
				Scene.Set(button, "m_reward", reward);
				Part<Text>(scene, button, "m_priceText");
				Part<Text>(scene, button, "m_heading");
				Part<Button3D>(scene, button, "m_button");
				foreach (string go in new[] { "m_tick", "m_highlight", "m_price" })
					Obj(scene, button, go);
				// Four weapon mesh objects are linked to each button.
				Scene.Set(button, "m_weaponMeshes", new[] { scene.New("Rockits"), scene.New("Blaster"), scene.New("Laser"), scene.New("Peashooter") });
				buttons.Add(button);
			}
			Scene.Set(offer, "m_adButton", buttons[2]);
			// The Shield button is the ad button; the other two are priced.
			Scene.Set(offer, "m_otherButtons", buttons.GetRange(0, 2));

			offer.gameObject.SetActive(true);
			// The ad button is expected hidden on activation. The Tokens button costs 100 and is
			// enabled, while the Weapon button is disabled.
			Assert.False(buttons[2].gameObject.activeSelf);
			Assert.True(buttons[0].gameObject.activeSelf && buttons[1].gameObject.activeSelf);
			Assert.Equal("100", Scene.Get<Text>(buttons[0], "m_priceText").text);
			Assert.False(Scene.Get<Button3D>(buttons[0], "m_button").isDisabled);
			Assert.True(Scene.Get<Button3D>(buttons[1], "m_button").isDisabled);
			Assert.StartsWith("Start with ", Scene.Get<Text>(buttons[1], "m_heading").text);

			// Buying Tokens takes 100 of the 120 coins, leaving 20. It records ["Tokens","0"],
			// shows the tick and disables the button.
			buttons[0].Select();
			Assert.Equal(20, playfab.GetCurrency("CN"));
			Assert.Equal(new[] { "Tokens", "0" }, playfab.GetHeadStartString());
			Assert.True(Scene.Get<GameObject>(buttons[0], "m_tick").activeSelf);
			Assert.True(Scene.Get<Button3D>(buttons[0], "m_button").isDisabled);

			// Selecting the ad button with no rewarded ad ready grants nothing.
			buttons[2].Select();
			Scene.Frames(2);
			Assert.False(playfab.HeadStartHaveShield);
			// Once an ad for "HeadStart" is ready, the shield is granted without spending coins;
			// the balance stays at 20.
			Advertising.MakeRewardedAdReady("HeadStart", true);
			buttons[2].Select();
			Scene.Frames(2);
			Assert.True(playfab.HeadStartHaveShield);
			Assert.Equal(20, playfab.GetCurrency("CN"));

			// Closing the offer is expected to return the 100 coins spent, restoring 120.
			offer.gameObject.SetActive(false);
			Assert.Equal(120, playfab.GetCurrency("CN"));
		}
	}

	[Fact]
	public void D9_HeadStartPopUpSpendsTheChosenOption()
	{
		using (var scene = new Scene())
		{
			PlayfabManager playfab = scene.Bootstrap().PlayfabManager;
			playfab.SetCurrency("CN", 120);
			playfab.SetCurrency("GM", 10);
			var offer = scene.Add<UIStartPurchase>("Offer", false);
			var weapon = Scene.Asset<WeaponProperties>("Laser");
			offer.Popup(new List<UIStartPurchase.PurchaseInfo>
			{
				new UIStartPurchase.PurchaseInfo { m_currency = "CN", m_cost = 100, m_tokens = 3, m_available = true },
				new UIStartPurchase.PurchaseInfo { m_currency = "GM", m_cost = 4, m_weapon = weapon, m_available = true },
			});
			// Finishing without selecting an item spends nothing and leaves the head start empty.
			offer.FinishedSelecting();
			Assert.Empty(playfab.GetHeadStartString());

			// Index 1 is the weapon option: GM drops from 10 to 6, CN stays at 120, and the head
			// start records the weapon's CRC.
			offer.SelectItem(1);
			offer.FinishedSelecting();
			Assert.Equal(new[] { 120, 6 }, new[] { playfab.GetCurrency("CN"), playfab.GetCurrency("GM") });
			Assert.Equal(new[] { "Weapon", weapon.CRC.ToString() }, playfab.GetHeadStartString());
		}
	}

	[Fact]
	public void D10_HeartbeatScaleFollowsCurve()
	{
		using (var scene = new Scene())
		{
			var heart = scene.Add<UIHeartbeat>("Heart", false);
			// The scale curve runs from 1 to 2 over one second, with m_time set to 1.
			Scene.Set(heart, "m_scale", AnimationCurve.Linear(0, 1, 1, 2));
			Scene.Set(heart, "m_time", 1f);
			heart.gameObject.SetActive(true);
			// After five frames of 0.125 s, the scale is expected at 1.5.
			Scene.Frames(5, 0.125f);
			Assert.Equal(1.5f, heart.transform.localScale.x, 3);
			// After ten frames (1.25 s), past m_time, the scale is expected back at the curve's
			// start value of 1.
			Scene.Frames(5, 0.125f);
			Assert.Equal(1f, heart.transform.localScale.y, 3);
		}
	}

	static UIHitDamageMessages HitMessages(Scene scene, Transform target)
	{
		scene.Bootstrap();
		Camera camera = scene.Add<Camera>("Camera");
		// The main camera is at the origin with aspect 1. A target 10 units straight ahead
		// projects to the centre of the 800 by 600 canvas.
		camera.tag = "MainCamera";
		camera.aspect = 1;
		Car player = scene.Add<Car>("Player", false);
		Scene.Set(player, "m_isLocalPlayer", true);
		player.gameObject.SetActive(true);
		target.position = new Vector3(0, 0, 10);

		var canvas = scene.Add<RectTransform>("Canvas");
		canvas.sizeDelta = new Vector2(800, 600);
		var messages = scene.Add<UIHitDamageMessages>("Hits", false);
		messages.transform.SetParent(canvas, false);
		Scene.Set(messages, "m_canvas", canvas);
		UIHitNumber template = Part<UIHitNumber>(scene, messages, "m_template");
		template.m_damage = scene.Add<Text>("Damage");
		template.m_damage.transform.SetParent(template.transform, false);
		Scene.Set(template, "m_canvas", canvas);
		Scene.Set(template, "m_parentCanvas", canvas);
		// A regular time of 1 and curves flat at 1 keep the scale, movement and alpha constant
		// over a number's life.
		Scene.Set(messages, "m_regularTime", new MinMax { Min = 1, Max = 1 });
		foreach (string curve in new[] { "m_damageToScaleCurve", "m_regularCurve", "m_regularMoveCurve", "m_regularAlpha" })
			Scene.Set(messages, curve, AnimationCurve.Linear(0, 1, 1, 1));
		Obj(scene, messages, "m_crownHitObject", false);
		Part<UIClampHitOverlap>(scene, messages, "m_uiElementsToAvoid");
		messages.gameObject.SetActive(true);
		// One frame lets the activated messages finish their setup before the test creates hits.
		Scene.Frames(1);
		return messages;
	}

	[Fact]
	public void D11_HitNumberFollowsTargetAndClamps()
	{
		using (var scene = new Scene())
		{
			Transform target = scene.New("Target").transform;
			UIHitDamageMessages messages = HitMessages(scene, target);

			// The number is created for the target with 25 damage and a zero offset.
			messages.CreateMessage(25, WeaponInstance.HitType.Hit, target, Vector3.zero, false);
			UIHitNumber hit = messages.GetComponentInChildren<UIHitNumber>();
			Assert.Equal("25", hit.m_damage.text);
			Scene.Frames(1);
			// A target straight ahead places the number at the canvas centre, (400, 300).
			Assert.Equal(new Vector3(400, 300, 0), hit.transform.localPosition);

			// At x = 100 and depth 10, the target projects far off the right edge. The number's x
			// is expected to clamp at 0.95 of the width, 760.
			target.position = new Vector3(100, 0, 10);
			Scene.Frames(1);
			Assert.Equal(0.95f * 800, hit.transform.localPosition.x, 3);

			// After 35 more frames, the number's life has run out and it has been removed.
			Scene.Frames(35);
			Assert.Null(messages.GetComponentInChildren<UIHitNumber>());
		}
	}

	[Fact]
	public void D11_TwoHitNumbersOnOneSpotArePushedApart()
	{
		using (var scene = new Scene())
		{
			Transform target = scene.New("Target").transform;
			UIHitDamageMessages messages = HitMessages(scene, target);
			// Jitter, a 100-unit spread distance, a push factor and friction let two numbers on
			// one spot separate.
			Scene.Set(messages, "m_startPositionJitter", 1f);
			Scene.Set(messages, "m_minDistForSpread", 100f);
			Scene.Set(messages, "m_moveAwayFactor", 0.1f);
			Scene.Set(messages, "m_moveAwayFriction", 0.5f);

			messages.CreateMessage(10, WeaponInstance.HitType.Hit, target, Vector3.zero, false);
			messages.CreateMessage(20, WeaponInstance.HitType.Hit, target, Vector3.zero, false);
			Scene.Frames(10);
			UIHitNumber[] hits = messages.GetComponentsInChildren<UIHitNumber>();
			Assert.Equal(2, hits.Length);
			// Ten frames after both hits on the same spot, the two numbers are expected more than
			// 50 units apart.
			Assert.True(Vector3.Distance(hits[0].transform.localPosition, hits[1].transform.localPosition) > 50);
		}
	}
}
