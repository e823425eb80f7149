/*
 * Tests for the game's UI screens and developer options, each run inside a Scene that Dispose
 * clears afterwards. Most tests log in through Scene.Bootstrap, then build a screen with Child,
 * which fills the screen's unset engine references with fresh child objects the way a saved prefab
 * would. Private inspector fields are then set with Scene.Set before the object is activated. Each
 * test advances frames and asserts on text, active flags, scales and currency. Raised records
 * Photon event codes while a body runs. Tests that spawn AI cars destroy those cars in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EasyMobile;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
	// A child object carrying T, its unset scene references filled as a prefab would hold them.
	static T Child<T>(Component parent, string name, bool active = true) where T : Component
	{
		// The cast holds because the non-generic overload returns either the object's own
		// Transform or a component added of exactly this type.
		return (T)Child(parent, name, typeof(T), active);
	}

	/// <summary>
	/// Builds the named child under parent and walks the new component's class chain, from its own
	/// type up to its first base class that has a namespace (such as MonoBehaviour). Fields
	/// declared on the game's global-namespace classes are filled in this walk. A zero-key
	/// AnimationCurve becomes a linear 0-to-1 curve, even when it isn't null. A null GameObject
	/// field gets a new child named after the field. A null component field whose type is in a
	/// UnityEngine namespace gets a child carrying that type. Game-defined component types stay
	/// null for the test to set.
	/// </summary>
	static Component Child(Component parent, string name, Type type, bool active = true)
	{
		var go = new GameObject(name);
		// The object stays inactive while its references are filled, so the component's wake-up
		// code only sees them once the final SetActive applies the requested state.
		go.SetActive(false);
		// Passing false keeps the child's local position, rotation and scale instead of preserving
		// its world placement.
		go.transform.SetParent(parent.transform, false);
		// Every GameObject already owns a Transform, which can't be added a second time, so
		// Transform requests return the existing one.
		Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
		for (Type t = type; t.Namespace == null; t = t.BaseType)
		{
			// DeclaredOnly means each class level contributes only its own fields, so no field is
			// visited twice as the loop climbs the chain.
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type ft = f.FieldType;
				if (ft == typeof(AnimationCurve) && ((AnimationCurve)f.GetValue(c)).length == 0)
					f.SetValue(c, AnimationCurve.Linear(0, 0, 1, 1));
				else if (f.GetValue(c) != null)
					continue;
				else if (ft == typeof(GameObject))
					f.SetValue(c, Child(c, f.Name, typeof(Transform)).gameObject);
				else if (typeof(Component).IsAssignableFrom(ft) && ft.Namespace != null && ft.Namespace.StartsWith("UnityEngine"))
					f.SetValue(c, Child(c, f.Name, ft));
			}
		}
		// With active false the object stays asleep, so the caller can still set more fields
		// before turning it on.
		go.SetActive(active);
		return c;
	}

	/// <summary>
	/// The listener is removed in finally so that a failing body can't leave it attached to the
	/// static event for later tests.
	/// </summary>
	static void Raised(List<byte> events, System.Action body)
	{
		// Only the event code is kept. The content and sender are ignored.
		PhotonNetwork.EventCallback listener = (code, content, sender) => events.Add(code);
		PhotonNetwork.OnEventCall += listener;
		try { body(); }
		finally { PhotonNetwork.OnEventCall -= listener; }
	}

	/// <summary>
	/// Scene.Bootstrap puts exactly one model ("Buggy") in this list, so index 0 is that model.
	/// </summary>
	static CarMakeAndModel Model(Bootstrap bootstrap)
	{
		return bootstrap.m_carMakeModelList.m_carDefinitionList[0];
	}

	[Fact]
	public void D23_StatisticsSpinnerThenReady()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// The stored statistic carries two numbers, m and t. The final assertion expects the
			// total for Kills to be the t value, 7.
			PlayFabClientAPI.CurrentPlayer.UserData["Stats"] = "{\"KIL\": {\"m\": 3, \"t\": 7}}";
			// The component is added inactive so that its three references are in place before it
			// wakes.
			var reload = scene.Add<UIReloadStatistics>("Reload", false);
			GameObject ready = scene.New("Ready"), spinner = scene.New("Spinner", false), overall = scene.New("Overall");
			Scene.Set(reload, "m_readyObjects", new[] { ready });
			Scene.Set(reload, "m_loadingSpinner", spinner);
			Scene.Set(reload, "m_overall", overall);

			reload.gameObject.SetActive(true);
			// Right after activation, only the spinner is showing. Two frames later the ready
			// object and the overall panel replace it.
			Assert.True(!ready.activeSelf && spinner.activeSelf && !overall.activeSelf);
			Scene.Frames(2);
			Assert.True(ready.activeSelf && !spinner.activeSelf && overall.activeSelf);
			Assert.Equal(7, bootstrap.PlayfabManager.GetTotalStatistic(PlayfabManager.Statistics.Kills));
		}
	}

	// The results screen as the scene holds it, with its menu, showroom and display-car builder.
	static UIResultsScreen2 Results(Scene scene)
	{
		// The root starts inactive so that no part of the results screen wakes until every child
		// and field below it is set.
		GameObject root = scene.New("Results", false);
		var menu = Child<MenuController>(root.transform, "Menu");
		menu.m_showroomController = Child<ShowroomController>(menu, "Showroom");
		var rewardController = Child<UIRewardController>(root.transform, "Rewards");
		// The car prefab is kept inactive, so only copies made from it are meant to appear.
		Scene.Set(rewardController, "m_carPrefab", Child<Car>(rewardController, "CarPrefab", false));
		var screen = Child<UIResultsScreen2>(root.transform, "Screen", false);
		Scene.Set(screen, "m_menuController", menu);
		Scene.Set(screen, "m_rewardController", rewardController);
		Scene.Set(screen, "m_xpField", Child<UIXPField>(screen, "XP"));
		Scene.Set(screen, "m_carContainer", Child<UICarSubMenu>(screen, "Container", false));
		Scene.Set(screen, "m_cam", Child<UICameraShakeable>(screen, "Cam"));
		Scene.Set(screen, "m_camShake", Scene.Asset<ForceEffect>("Shake"));
		// Short scale and animate times let the count-up finish well within the frames the tests
		// advance.
		Scene.Set(screen, "m_carScaleTime", 0.1f);
		Scene.Set(screen, "m_animateTime", 0.1f);
		// The screen is switched on while its root is still off, so it only wakes when the root is
		// activated on the next line.
		screen.gameObject.SetActive(true);
		root.SetActive(true);
		return screen;
	}

	[Fact]
	public void D24_ResultsCountUpThenNextPaysOut()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			PlayfabManager playfab = bootstrap.PlayfabManager;
			RewardManager rewards = bootstrap.RewardManager;
			// The first reward's value, 900, is what the screen shows as final points and as the
			// reported leaderboard score.
			rewards.m_rewardsToGive.Add(new RewardInstance() { m_whatYouDid = 900 });
			rewards.m_rewardsToGive.Add(new RewardInstance() { m_whatYouDid = 1 });
			rewards.CoinReward = 120;
			rewards.XPReward = 150;
			rewards.XPPerKill = 10;
			// Two wrecked cars produce the "2" count and the two display transforms checked below.
			rewards.Killed.Add(new CarInstanceDefinition(Model(bootstrap)) { m_playerName = "Ann" });
			rewards.Killed.Add(new CarInstanceDefinition(Model(bootstrap)) { m_playerName = "Bob" });

			UIResultsScreen2 screen = Results(scene);
			var menu = Scene.Get<MenuController>(screen, "m_menuController");
			// Child filled the screen's m_jazz with its own new object, so this shows the screen
			// ends up using the showroom's object instead.
			Assert.Same(Scene.Get<GameObject>(screen, "m_jazz"), menu.m_showroomController.m_jazz);
			int coins = playfab.GetCurrency("CN");

			screen.StartAnimating();
			// At 1/30 s per frame, 150 frames give five seconds, enough for every counter to reach
			// its final value.
			Scene.Frames(150);
			Assert.Equal("900", Scene.Get<Text>(screen, "m_finalPointsText").text);
			Assert.Equal("Best: 900", Scene.Get<Text>(screen, "m_bestPointsText").text);
			Assert.True(Scene.Get<GameObject>(screen, "m_newBest").activeSelf);
			Assert.Equal("Cars Wrecked:", Scene.Get<Text>(screen, "m_wreckedByText").text);
			Assert.Equal("2", Scene.Get<Text>(screen, "m_carsWreckedText").text);
			Assert.Equal("+150", Scene.Get<Text>(screen, "m_XPText").text);
			Assert.Equal("+120", Scene.Get<Text>(screen, "m_coinsText").text);
			Assert.Equal(2, Scene.Get<List<Transform>>(screen, "m_cars").Count);
			Assert.Equal(Vector3.one, Scene.Get<List<Transform>>(screen, "m_cars")[1].localScale);
			Assert.Contains(("LEADERBOARD_SCORE", 900L), GameServices.ReportedScores);
			// Counting up alone leaves the currency unchanged. Coins are paid only after
			// PressNext.
			Assert.Equal(coins, playfab.GetCurrency("CN"));

			// The share list keeps earlier entries, so only the entry added after this index is
			// checked.
			int shares = MobileNativeShare.Shares.Count;
			screen.Share();
			Scene.Frames(1);
			Assert.Equal("I scored 900 points, can you beat me?", MobileNativeShare.Shares[shares].message);
			Assert.False(Scene.Get<GameObject>(screen, "m_gameLogo").activeSelf);

			screen.PressNext();
			Scene.Frames(30);
			Assert.Equal(coins + 120, playfab.GetCurrency("CN"));
			// Paying out 150 XP is expected to leave level 1 with 100 points.
			Assert.Equal(1, playfab.XPLevel);
			Assert.Equal(100f, playfab.XPCurrentPoints);
			Assert.Empty(rewards.m_rewardsToGive);
			Assert.False(menu.m_showroomController.gameObject.activeSelf);

			// The ad tick-up adds ShopAdCoins on top of the 120 already shown, so the text becomes
			// "+" followed by their sum.
			screen.StartTickupAdReward();
			Scene.Frames(60);
			Assert.Equal("+" + (120 + bootstrap.AdManager.ShopAdCoins), Scene.Get<Text>(screen, "m_coinsText").text);
		}
	}

	[Fact]
	public void D24_ResultsShowTheCarThatWreckedThePlayerOnce()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			// Setting a killer switches the heading to "Wrecked By:". No frames are advanced, so
			// the display car must be built inside StartAnimating itself.
			bootstrap.RewardManager.Killer = new CarInstanceDefinition(Model(bootstrap)) { m_playerName = "Cat" };
			bootstrap.RewardManager.m_rewardsToGive.AddRange(new[] { new RewardInstance(), new RewardInstance() });
			UIResultsScreen2 screen = Results(scene);
			screen.StartAnimating();
			Assert.Equal("Wrecked By:", Scene.Get<Text>(screen, "m_wreckedByText").text);
			// Two cars means the inactive prefab plus exactly one display car for the killer.
			Assert.Equal(2, screen.transform.parent.GetComponentsInChildren<Car>(true).Length);
		}
	}

	[Fact]
	public void D25_ShrinksToFitParentButNeverGrows()
	{
		using (var scene = new Scene())
		{
			GameObject parent = scene.New("Parent");
			// Adding a RectTransform replaces the parent's plain Transform, so the cast on the
			// line below succeeds.
			parent.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 50);
			var self = new GameObject("Self", typeof(RectTransform));
			// The child's size is set while it's inactive, so UIScaleObject measures the final
			// sizes when it is enabled.
			self.SetActive(false);
			self.transform.SetParent(parent.transform, false);
			((RectTransform)self.transform).sizeDelta = new Vector2(400, 50);
			self.AddComponent<UIScaleObject>();

			self.SetActive(true);
			// A 400-wide child in a 300-wide parent scales to 300 / 400 = 0.75.
			Assert.Equal(0.75f, self.transform.localScale.x, 4);
			((RectTransform)parent.transform).sizeDelta = new Vector2(500, 50);
			self.SetActive(false);
			// Toggling the object re-runs the fit. A 500-wide parent would give 1.25, but the
			// scale is held at one.
			self.SetActive(true);
			Assert.Equal(Vector3.one, self.transform.localScale);
		}
	}

	[Fact]
	public void D26_ClubChoiceJoinsTeamAndStartsTutorial()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			var game = scene.Add<Game>("Game");
			var ai = Child<AIManager>(game, "AI");
			// The AI manager clones this inactive car when it spawns the tutorial opponents.
			Scene.Set(ai, "m_aiCarPrefab", Child<Car>(ai, "AICar", false));
			for (int i = 0; i < 3; i++)
				game.m_AISpawnersTutorial.Add(Child<Transform>(game, "Spawn" + i));
			var player = Child<Car>(game, "Player", false);
			Scene.Set(player, "m_isLocalPlayer", true);
			player.m_carDefinition = new CarInstanceDefinition(Model(bootstrap));
			player.gameObject.SetActive(true);

			var screen = Child<UISelectClubBonus>(game, "Clubs", false);
			GameObject list = Child<Transform>(screen, "List").gameObject;
			var clubs = new UIClubSelectButton[3];
			string[] names = { "Blaster", "Laser", "Rockits" };
			for (int i = 0; i < 3; i++)
			{
				clubs[i] = Child<UIClubSelectButton>(list.transform, names[i]);
				clubs[i].m_button = Child<Button3D>(clubs[i], "Button");
				clubs[i].m_teamProps = Scene.Asset<TeamProperties>(names[i]);
				clubs[i].m_teamProps.m_teamName = names[i];
			}
			Scene.Set(screen, "m_clubs", clubs);
			Scene.Set(screen, "m_button3D", Child<Button3D>(screen, "Join"));
			Scene.Set(screen, "m_bonusTab", Child<UIBonusTab>(list.transform, "Tab"));
			var popUp = Child<UIMenuGenericMessagePopUp>(screen, "PopUp");
			Scene.Set(screen, "m_menuPopUp", popUp);
			Scene.Set(screen, "m_isTutorial", true);
			screen.gameObject.SetActive(true);
			Scene.Frames(1);

			// The assertions tie club 1 (Laser) to the start bonus, which moves it to the top of
			// the list, and club 2 (Rockits) to the full tag and a disabled button.
			screen.SetUpScreen(2, 1, 100, 0, 0);
			Assert.Equal("Laser Start Bonus", Scene.Get<Text>(screen, "m_heading").text);
			Assert.Same(clubs[1].transform, list.transform.GetChild(0));
			Assert.True(clubs[1].m_bonusTag.activeSelf && clubs[2].m_fullTag.activeSelf && clubs[2].m_button.isDisabled);
			// The 100 passed to SetUpScreen appears as "+100 Tokens" on the second bonus tab found
			// under the list.
			Assert.Equal("+100 Tokens", list.GetComponentsInChildren<UIBonusTab>()[1].m_text.text);

			screen.SelectClub(1);
			Assert.Equal("Join Laser", Scene.Get<Text>(screen, "m_buttonText").text);
			Assert.True(Scene.Get<GameObject>(screen, "m_bonus").activeSelf);

			var events = new List<byte>();
			// One frame is advanced inside Raised so that events sent during that frame are
			// recorded too.
			Raised(events, () => { screen.JoinClub(); Scene.Frames(1); });
			var aiCars = Scene.Get<List<Car>>(ai, "m_aiCars");
			try
			{
				Assert.Equal(new byte[] { 59 }, events);
				Assert.Equal(1, player.m_carDefinition.m_team);
				Assert.True(player.InputEnabled);
				// The spawned AI cars take teams 0 and 2, the two clubs the player didn't join.
				Assert.Equal(new[] { 0, 2 }, aiCars.ConvertAll(c => c.m_carDefinition.m_team));
				Assert.Equal("InGame", Scene.Get<string>(bootstrap.MasterPlaylist, "m_currentPlaylist"));
				Assert.False(popUp.gameObject.activeSelf);
			}
			finally
			{
				// The AI cars aren't in the Scene's object list, so Dispose wouldn't destroy them.
				aiCars.ForEach(c => UnityEngine.Object.Destroy(c.gameObject));
			}
		}
	}

	[Fact]
	public void D27_SocialButtonsOpenAchievementsAndLeaderboards()
	{
		using (var scene = new Scene())
		{
			var button = scene.Add<UISocialButton>("Social");
			// Both counters are captured first, and the tuple comparisons confirm that each button
			// raises only its own counter.
			int achievements = GameServices.AchievementsUIShown, leaderboards = GameServices.LeaderboardUIShown;
			button.ShowAchievementScreen();
			Assert.Equal((achievements + 1, leaderboards), (GameServices.AchievementsUIShown, GameServices.LeaderboardUIShown));
			button.ShowLeaderboardScreen();
			Assert.Equal((achievements + 1, leaderboards + 1), (GameServices.AchievementsUIShown, GameServices.LeaderboardUIShown));
		}
	}

	[Fact]
	public void D28_StartGameShowsLoadingAndJoinsRoom()
	{
		using (var scene = new Scene())
		{
			scene.Bootstrap();
			GameObject root = scene.New("Menu");
			var start = Child<UIStartGame>(root.transform, "Start");
			start.m_messageManager = Child<UIBlockingMessageManager>(root.transform, "Messages");
			var loading = Child<UIMenuGenericMessagePopUp>(root.transform, "Loading", false);
			Scene.Set(start, "m_loadingScreen", loading);

			// Joining completes within the call, so the room state and the one active blocking
			// message are checked with no frames advanced.
			start.JoinRandomRoom();
			Assert.True(PhotonNetwork.inRoom);
			Assert.Equal(1, start.m_messageManager.transform.childCount);
			Assert.True(start.m_messageManager.transform.GetChild(0).gameObject.activeSelf);
		}
	}

	[Fact]
	public void D29_TapToFirePulsesUntilHidden()
	{
		using (var scene = new Scene())
		{
			GameObject root = scene.New("Hud");
			var tap = Child<UITapToFire>(root.transform, "Tap", false);
			Scene.Set(tap, "m_cycleTime", 0.5f);
			Scene.Set(tap, "m_textMaxAlpha", 0.8f);
			Scene.Set(tap, "m_backingMaxAlpha", 0.5f);
			tap.gameObject.SetActive(true);
			GameObject message = Scene.Get<GameObject>(tap, "m_message");
			Assert.False(message.activeSelf);

			tap.Show();
			// Seven frames are about 0.23 s of the 0.5 s cycle. Both alphas are then between
			// roughly 30% and 50% of their maxima (0.8 for text, 0.5 for backing).
			Scene.Frames(7);
			Assert.True(message.activeSelf);
			Assert.InRange(Scene.Get<Text>(tap, "m_text").color.a, 0.25f, 0.4f);
			Assert.InRange(Scene.Get<Image>(tap, "m_backingImage").color.a, 0.15f, 0.25f);
			Scene.Frames(30);
			Assert.True(message.activeSelf);
			tap.Hide();
			// The message is checked only after 20 frames once Hide has been called.
			Scene.Frames(20);
			Assert.False(message.activeSelf);
		}
	}

	[Fact]
	public void D30_TokenScalesInThenAnimatesOutAndIsDestroyed()
	{
		using (var scene = new Scene())
		{
			GameObject root = scene.New("Hud");
			var token = Child<UITokenAnimation>(root.transform, "Token", false);
			Scene.Set(token, "m_animateInTime", 0.2f);
			Scene.Set(token, "m_animateOutTime", 0.2f);
			Scene.Set(token, "m_offset", new Vector3(0, 60, 0));
			Transform visual = Scene.Get<Transform>(token, "m_visual");

			token.gameObject.SetActive(true);
			// Two frames are about 0.07 s of the 0.2 s scale-in, so the scale is small but above
			// zero. After twelve frames it is full size.
			Scene.Frames(2);
			Assert.InRange(visual.localScale.x, 0.01f, 0.5f);
			Scene.Frames(10);
			Assert.Equal(Vector3.one, visual.localScale);

			token.DoAnimateOut();
			// Four frames are about 0.13 s of the 0.2 s exit, so the visual has risen part of the
			// way toward the 60-unit offset.
			Scene.Frames(4);
			Assert.InRange(visual.localPosition.y, 10f, 50f);
			Scene.Frames(10);
			// Unity's overloaded == returns true for a destroyed object, so this confirms the
			// token destroyed itself.
			Assert.True(token == null);
		}
	}

	[Fact]
	public void D31_UnlockedCarAndPartAreShownAndPartIsAdded()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			GameObject root = scene.New("Menu");
			var model = Scene.Asset<CarMakeAndModel>("Zapper");
			model.m_localisationName = "Blaster";
			var carSequence = Child<UICarSequence>(root.transform, "CarSequence");
			carSequence.m_carToShow = new CarInstanceDefinition(model);
			var car = Child<UIUnlockedCar>(root.transform, "Car", false);
			Scene.Set(car, "m_sequence", carSequence);
			car.gameObject.SetActive(true);
			Assert.Equal("Blaster", Scene.Get<Text>(car, "m_headingText").text);
			// The heading is read again on each enable, so a renamed model shows after the object
			// is toggled.
			model.m_localisationName = "Zapper";
			car.gameObject.SetActive(false);
			car.gameObject.SetActive(true);
			Assert.Equal("Zapper", Scene.Get<Text>(car, "m_headingText").text);

			var item = Scene.Asset<EquipItemProperties>("AerialFlag");
			item.m_group = InventoryManager.ItemGroup.Aerials;
			item.m_rarity = InventoryManager.Rarity.Rare;
			var rare = Scene.Asset<RarityProperties>("Rare");
			rare.m_color = Color.red;
			var partSequence = Child<UIPurchaseSequence>(root.transform, "PartSequence");
			partSequence.m_itemToGive = item;
			var part = Child<UIUnlockedPart>(root.transform, "Part", false);
			Scene.Set(part, "m_sequence", partSequence);
			// All five rarity entries and effects are the same object, so the result doesn't
			// depend on which index the Rare rarity selects.
			Scene.Set(part, "m_rarity", new[] { rare, rare, rare, rare, rare });
			GameObject effect = Child<Transform>(part, "Effect", false).gameObject;
			Scene.Set(part, "m_particleEffects", new[] { effect, effect, effect, effect, effect });

			// The child count is taken after the Effect child exists, so the increase of one
			// counts a new object added when the part is shown.
			int children = part.transform.childCount;
			part.gameObject.SetActive(true);
			Assert.True(bootstrap.InventoryManager.HasItem(item));
			Assert.Equal("New Accessory!", Scene.Get<Text>(part, "m_headingText").text);
			Assert.False(Scene.Get<GameObject>(part, "m_duplicateInfo").activeSelf);
			Assert.True(Scene.Get<MeshFilter>(part, "m_aerialMesh").gameObject.activeSelf);
			Assert.False(Scene.Get<MeshFilter>(part, "m_wheelMesh").gameObject.activeSelf);
			Assert.Equal(Color.red, Scene.Get<Image>(part, "m_rarityBacking").color);
			Assert.Equal(children + 1, part.transform.childCount);
			Assert.True(part.transform.GetChild(children).gameObject.activeSelf);

			part.gameObject.SetActive(false);
			// The part was already added on the first enable, so showing it again counts as a
			// duplicate.
			part.gameObject.SetActive(true);
			Assert.Equal("Try Again", Scene.Get<Text>(part, "m_headingText").text);
			Assert.True(Scene.Get<GameObject>(part, "m_duplicateInfo").activeSelf);
		}
	}

	[Fact]
	public void D32_WatchAdGrantsCoinsOnlyWhenAnAdIsWatched()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			int coins = bootstrap.PlayfabManager.GetCurrency("CN"), ad = bootstrap.AdManager.ShopAdCoins;
			// The watchAd cloud script is registered to report success for the rewarded ad.
			PlayFabClientAPI.RegisterCloudScript("watchAd", p => new Dictionary<string, object> { { "success", true } });
			GameObject root = scene.New("Shop");
			var manager = Child<UIBlockingMessageManager>(root.transform, "Messages");
			manager.m_loadingSwirlMessageTemplate = Child<UIMenuGenericMessagePopUp>(root.transform, "Swirl", false);
			var watch = Child<UIWatchAd>(root.transform, "WatchAd", false);
			Scene.Set(watch, "m_blockingMessageManager", manager);
			var button = Child<Button3D>(watch, "Button");
			Scene.Set(watch, "m_adButton", button);
			int successes = 0;
			Scene.Get<UnityEngine.Events.UnityEvent>(watch, "m_onSuccess").AddListener(() => successes++);
			GameObject adObject = Scene.Get<GameObject>(watch, "m_adObject");

			watch.gameObject.SetActive(true);
			Assert.False(adObject.activeSelf);
			Assert.Equal("Watch an ad for " + ad + " coins", Scene.Get<Text>(watch, "m_rewardText").text);
			// With no ad ready, the call leaves the button enabled and shows no blocking message.
			watch.WatchRewardedAd();
			Scene.Frames(3);
			Assert.False(button.isDisabled);
			Assert.Equal(0, manager.transform.childCount);

			Advertising.MakeRewardedAdReady("Shop", true);
			// Re-enabling the component refreshes its view of ad readiness, so the ad object
			// appears.
			watch.gameObject.SetActive(false);
			watch.gameObject.SetActive(true);
			Assert.True(adObject.activeSelf);
			watch.WatchRewardedAd();
			// The button is disabled and the blocking message shown within the call. Three frames
			// later the message is gone but the button stays disabled.
			Assert.True(button.isDisabled);
			Assert.Equal(1, manager.transform.childCount);
			Scene.Frames(3);
			Assert.Equal("You got " + ad + " coins!", Scene.Get<Text>(watch, "m_rewardText").text);
			Assert.Equal(0, manager.transform.childCount);
			Assert.True(button.isDisabled);
			Scene.Frames(20);
			Assert.Equal(1, successes);

			watch.GiveCoinRewardVisual(0.2f);
			// Coins aren't granted immediately. They arrive only after the 0.2 s visual, which ten
			// frames cover.
			Assert.Equal(coins, bootstrap.PlayfabManager.GetCurrency("CN"));
			Scene.Frames(10);
			Assert.Equal(coins + ad, bootstrap.PlayfabManager.GetCurrency("CN"));
		}
	}

	[Fact]
	public void D33_AmmoBarSpendsTrailsAndRefills()
	{
		using (var scene = new Scene())
		{
			GameObject root = scene.New("Hud");
			var ammo = Child<UIWeaponAmmo>(root.transform, "Ammo");
			Scene.Set(ammo, "m_spentBlipTime", 0.2f);
			Image bar = Scene.Get<Image>(ammo, "m_ammoImage"), spent = Scene.Get<Image>(ammo, "m_spentAmmoImage");

			ammo.SetUpAmmo(10);
			ammo.SpendAmmo();
			ammo.SpendAmmo();
			ammo.SpendAmmo();
			Assert.Equal(7, ammo.Ammo);
			Assert.Equal("7", Scene.Get<Text>(ammo, "m_text").text);
			Assert.Equal(0.7f, bar.fillAmount, 4);
			// The spent bar lags at full and trails down to 0.7 once the 0.2 s blip time passes.
			Assert.Equal(1f, spent.fillAmount);
			Scene.Frames(10);
			Assert.Equal(0.7f, spent.fillAmount, 4);

			ammo.Refill(10);
			Assert.Equal(10, ammo.Ammo);
			// A refill snaps both bars to full at once, with no trailing.
			Assert.Equal((1f, 1f), (bar.fillAmount, spent.fillAmount));
			Assert.Equal("10", Scene.Get<Text>(ammo, "m_text").text);
		}
	}

	[Fact]
	public void D34_XPFieldShowsLevelAndAnimatesFill()
	{
		using (var scene = new Scene())
		{
			PlayfabManager playfab = scene.Bootstrap().PlayfabManager;
			GameObject root = scene.New("Menu");
			// The 30 XP is added before the field exists, so the field reads it on wake: level 1
			// with 30 of 50 points, a fill of 0.6.
			playfab.AddXP(30);
			var field = Child<UIXPField>(root.transform, "XP");
			Assert.Equal("1", field.m_levelText.text);
			Assert.Equal(0.6f, field.m_levelImage.fillAmount, 4);
			Assert.Equal("30/50", field.m_progressText.text);

			playfab.AddXP(30);
			// Another 30 XP totals 60, but the fill and text stop at 50/50. The field is at 1.5
			// scale mid-animation and back to one at the end.
			field.AnimateBarFill();
			Scene.Frames(4);
			Assert.InRange(field.m_levelImage.fillAmount, 0.61f, 0.99f);
			Assert.Equal(1.5f, field.transform.localScale.x, 4);
			Scene.Frames(20);
			Assert.InRange(field.m_levelImage.fillAmount, 0.9f, 1f);
			Assert.Equal("50/50", field.m_progressText.text);
			Assert.Equal(Vector3.one, field.transform.localScale);
		}
	}

	[Fact]
	public void E1_DeveloperOptionsReachTheGame()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			PlayfabManager playfab = bootstrap.PlayfabManager;
			var game = scene.Add<Game>("Game");
			var ai = Child<AIManager>(game, "AI");
			Scene.Set(ai, "m_aiCarPrefab", Child<Car>(ai, "AICar", false));
			// The asset is named so that the weapon GivePeashooter equips can be checked by name.
			Scene.Get<List<WeaponProperties>>(game, "m_weapons").Add(Scene.Asset<WeaponProperties>("WeaponPeashooter"));
			var player = Child<Car>(game, "Player", false);
			Scene.Set(player, "m_isLocalPlayer", true);
			player.gameObject.SetActive(true);
			Scene.Frames(1);
			var options = new SROptions() { AIToSpawn = 2 };
			int xp = 0;
			// The giveXP script totals the XP parameter it receives, so Give1000XP can be checked
			// as 1000. The other scripts only need to exist.
			PlayFabClientAPI.RegisterCloudScript("giveXP", p => { xp += Convert.ToInt32(p["XP"]); return null; });
			PlayFabClientAPI.RegisterCloudScript("give5000Coins", p => null);
			PlayFabClientAPI.RegisterCloudScript("give100Gems", p => null);
			int coins = playfab.GetCurrency("CN"), gems = playfab.GetCurrency("GM");

			options.SpawnAI();
			var aiCars = Scene.Get<List<Car>>(ai, "m_aiCars");
			try
			{
				Assert.Equal(2, aiCars.Count);
				options.Tutorial();
				Assert.Equal(playfab.Team, bootstrap.m_tutorialJoinTeam);
				options.GivePeashooter();
				Assert.Equal("WeaponPeashooter", player.m_currentWeapon.Definition.name);

				var events = new List<byte>();
				Raised(events, () => { options.NukeRoom(); options.GiveShield(); Scene.Frames(1); });
				// Both codes are recorded in the order the options were called.
				Assert.Equal(new byte[] { 101, 104 }, events);
				Assert.True(Scene.Get<GameObject>(player, "m_shield").activeSelf);

				options.Give5000Coins();
				options.Give100Gems();
				options.Give1000XP();
				// With receipts accepted, the stored failed receipt can be replayed. Its last
				// argument, 30, shows up as the extra gems in the final assertion.
				PlayFabClientAPI.AcceptReceipts = true;
				playfab.AddFailedReceipt(@"{""Payload"": ""{\""json\"": \""{}\"", \""signature\"": \""sig\""}""}", "USD", 199, 30);
				options.FixReceipts();
				Scene.Frames(3);
				Assert.Equal(coins + 5000, playfab.GetCurrency("CN"));
				Assert.Equal(1000, xp);
				Assert.Equal(0, playfab.FailedReceiptCount);
				Assert.Equal(gems + 100 + 30, playfab.GetCurrency("GM"));
			}
			finally
			{
				// Receipts, the accept flag and AI cars are reset here so that later tests in the
				// same process see none of this test's state.
				options.ClearReceipts();
				PlayFabClientAPI.AcceptReceipts = false;
				aiCars.ForEach(c => UnityEngine.Object.Destroy(c.gameObject));
			}
		}
	}
}
