/*
 * xUnit tests drive PlayfabManager and the managers around it through a full login against the
 * PlayFabClientAPI that the tests fill with title data, currencies, players and cloud-script
 * handlers. Each test opens a Scene in a using block and puts its data in place in the setUp
 * callback, which runs before Bootstrap logs in. It then calls the manager and asserts on the
 * state that results. Asynchronous answers are collected into lists or counters and read only
 * after Scene.Frames has run. PlayerPrefs, GlobalEvents.Listeners and
 * GameServices.UnlockedAchievements are static, so tests remove the listeners, prefs keys and
 * achievements they add.
 */
using System;
using System.Collections.Generic;
using EasyMobile;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Xunit;

public class AccountTests
{
	/// <summary>
	/// Today's UTC date as eight digits. The daily-gem data and the cloud answers in A9 carry it,
	/// and it is parsed to an int for SetDailyGems.
	/// </summary>
	static readonly string Today = DateTime.UtcNow.Date.ToString("yyyyMMdd");

	[Fact]
	public void A1_LogInLoadsTheAccount()
	{
		using (var scene = new Scene())
		{
			int connected = 0;
			// Counts only PLAYFAB_CONNECTED events. The listener comes off right after Bootstrap
			// because the event list is static and would otherwise go on counting in later tests.
			System.Action<GlobalEvents.Events> listener = e => connected += e == GlobalEvents.Events.PLAYFAB_CONNECTED ? 1 : 0;
			GlobalEvents.Listeners += listener;
			Bootstrap bootstrap = scene.Bootstrap();
			GlobalEvents.Listeners -= listener;

			Assert.True(bootstrap.PlayfabManager.Connected);
			Assert.Equal(1, connected);
			// PlayerPrefs "ID" is the key under which PlayFabClientAPI.Players holds the account,
			// so the ID the manager loads must be that player's.
			Assert.Equal(PlayFabClientAPI.Players[PlayerPrefs.GetString("ID")].PlayFabId, bootstrap.PlayfabManager.PlayFabID);
			Assert.Single(bootstrap.InventoryManager.CarList);

			// A Photon token that answers after the rest of the login data is set when the event fires.
			string token = null;
			// The token is captured at the moment PLAYFAB_PHOTON_AUTHENTICATED fires; any other
			// event leaves the captured value as it was.
			listener = e => token = e == GlobalEvents.Events.PLAYFAB_PHOTON_AUTHENTICATED ? bootstrap.PlayfabManager.AuthToken : token;
			GlobalEvents.Listeners += listener;
			Scene.Set(bootstrap.PlayfabManager, "m_connected", false);
			// The handler is private, so it is reached by reflection and given a result whose
			// token is "late".
			typeof(PlayfabManager).GetMethod("OnPhotonAuthenticationSuccess", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(bootstrap.PlayfabManager, new object[] { new GetPhotonAuthenticationTokenResult() { PhotonCustomAuthenticationToken = "late" } });
			GlobalEvents.Listeners -= listener;
			Assert.Equal("late", token);
		}
	}

	[Fact]
	public void A1_LogInForAnotherTitleFails()
	{
		using (var scene = new Scene())
		{
			int failed = 0;
			System.Action<GlobalEvents.Events> listener = e => failed += e == GlobalEvents.Events.PLAYFAB_FAILED ? 1 : 0;
			GlobalEvents.Listeners += listener;
			// The callback changes the title ID before login runs, so the login is refused and the
			// manager records InvalidTitleId.
			Bootstrap bootstrap = scene.Bootstrap(true, b => Scene.Set(b.PlayfabManager, "m_titleID", "OTHER"));
			GlobalEvents.Listeners -= listener;

			Assert.False(bootstrap.PlayfabManager.Connected);
			Assert.Equal(1, failed);
			Assert.Equal(PlayFabErrorCode.InvalidTitleId, bootstrap.PlayfabManager.m_connectError);
		}
	}

	// Logs in once setUp has changed the title or made the player that the login will find.
	static Bootstrap LogIn(Scene scene, Action setUp)
	{
		Bootstrap bootstrap = scene.Bootstrap(true, b => setUp());
		Assert.True(bootstrap.PlayfabManager.Connected);
		return bootstrap;
	}

	static PlayFabPlayer Player()
	{
		// Makes a device ID if none exists yet, so the player below is stored under the key that
		// login looks up.
		if (!PlayerPrefs.HasKey("ID"))
			PlayerPrefs.SetString("ID", Guid.NewGuid().ToString());
		// VirtualCurrency starts as a copy of the title's starting currencies. Changes made to
		// Title.Currencies before Player() is called are therefore carried over, and later changes
		// to the player do not touch the title.
		var player = new PlayFabPlayer() { PlayFabId = "TA", Created = DateTime.UtcNow, VirtualCurrency = new Dictionary<string, int>(PlayFabClientAPI.Title.Currencies) };
		PlayFabClientAPI.Players[PlayerPrefs.GetString("ID")] = player;
		return player;
	}

	[Fact]
	public void A2_TitleDataAndCatalogueSetTheGame()
	{
		using (var scene = new Scene())
		{
			Bootstrap b = LogIn(scene, () =>
			{
				PlayFabClientAPI.Title.TitleData["RequiredXPStarter"] = "70";
				PlayFabClientAPI.Title.TitleData["GameData"] = "{\"MaxDailyGems\": 4, \"MaxDailyGemsVIP\": 8}";
			});
			PlayfabManager pm = b.PlayfabManager;
			// The value is read before Constant.Import writes 5 and 10, so the final assert checks
			// the 4 taken from the title's GameData.
			int maxDailyGems = pm.MaxDailyGems;
			Constant.Import("{\"MaxDailyGems\": 5, \"MaxDailyGemsVIP\": 10}");

			// These asserts check values that this test does not set, so they come from the title
			// data present at login. A2's results are reused elsewhere, for example the weapon
			// price in A8 and the share reward in A9.
			Assert.Equal(new[] { 3, 20, 10 }, new[] { b.InventoryManager.CarSlots, b.InventoryManager.NextSlotPrice, b.InventoryManager.MaxSlots });
			Assert.Equal(new[] { 50, 3, 3, 4 }, new[] { b.AdManager.ShopAdCoins, b.AdManager.MinLevelInterstitials, b.AdManager.GamesBetweenInterstitial, maxDailyGems });
			Assert.Equal(180f, b.AdManager.TimeBetweenInterstitials);
			Assert.Equal(new[] { 100, 150, 0 }, new[] { pm.PriceForHeadstart(PlayfabManager.HeadStartRewards.Tokens), pm.PriceForHeadstart(PlayfabManager.HeadStartRewards.Weapon), pm.PriceForHeadstart(PlayfabManager.HeadStartRewards.Shield) });
			// XPPointsForLevel(0) is the RequiredXPStarter value of 70 written in setUp.
			Assert.Equal(new[] { 70, 400, 10, 40 }, new[] { pm.XPPointsForLevel(0), pm.XPPointsForLevel(2), pm.GetTrashXP(1), pm.GetTrashXP(9) });
			Assert.Equal(new[] { 0, 3, 150 }, new[] { pm.RequiredForCategory(UIGetPrice.ItemID.CHESTCAR1V3), pm.RequiredForCategory(UIGetPrice.ItemID.CHESTCAR3V3), pm.HowManyCoinsForShare });
			Assert.Equal("Welcome to the city!", pm.TickerBody);
			Assert.False(pm.IsVersionDeprecated || pm.IsMaintenanceActive || pm.UseTCP || pm.IsAtRateMeLevel);
		}
	}

	[Fact]
	public void A3_NewsListsUnreadItemsAndMarksThemRead()
	{
		using (var scene = new Scene())
		{
			int got = 0;
			Action<GlobalEvents.Events> listener = e => got += e == GlobalEvents.Events.PLAYFAB_GOT_NEWS ? 1 : 0;
			GlobalEvents.Listeners += listener;
			PlayfabManager pm = LogIn(scene, () => { }).PlayfabManager;
			// Assert.Single returns the one unread item, so its fields can be checked next.
			PlayfabManager.NewsItem news = Assert.Single(pm.m_unreadNews);
			Assert.Equal(new[] { "1", "Welcome", "Smash the city and collect gems." }, new[] { news.m_id, news.m_title, news.m_text });

			pm.ReadNews();
			int read = PlayerPrefs.GetInt("News_1");
			// Resuming from pause fetches the news again. That makes the second PLAYFAB_GOT_NEWS,
			// so got reaches 2, and the list comes back empty because item 1 is now marked read.
			pm.gameObject.SendMessage("OnApplicationPause", false);
			Scene.Frames(2);
			GlobalEvents.Listeners -= listener;
			// PlayerPrefs persists across tests, so the read mark is removed and later logins
			// still see item 1 as unread.
			PlayerPrefs.DeleteKey("News_1");

			Assert.Equal(new[] { 1, 2 }, new[] { read, got });
			Assert.Empty(pm.m_unreadNews);
		}
	}

	[Fact]
	public void A4_CurrencyBalancesAndChangeDelegates()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = LogIn(scene, () =>
			{
				PlayFabClientAPI.Title.Currencies["CN"] = 300;
				PlayFabClientAPI.Title.Currencies["GM"] = 20;
			}).PlayfabManager;
			int changes = 0;
			PlayfabManager.UpdateCurrency counter = () => changes++;
			pm.RegisterCurrencyChanged("CN", counter);
			pm.AddCurrency("CN", 50);
			pm.SetCurrency("GM", 7);
			// Worked through: 300 + 50 = 350 with one delegate call. SetCurrency on GM does not
			// fire the CN delegate. After unregistering, adding 1 gives 351 with no further call,
			// so changes stays 1.
			pm.UnregisterCurrencyChanged("CN", counter);
			pm.AddCurrency("CN", 1);

			Assert.Equal(new[] { 1, 351, 7, 0, 0 }, new[] { changes, pm.Coins, pm.Gems, pm.GetCurrency("XP"), pm.GetCurrency("TK") });
			Assert.True(pm.HasCurrency("CN", 351));
			// HasCurrency is an at-least test: 351 passes and 352 fails. TK fails even for 0,
			// although GetCurrency reports 0 for it.
			Assert.False(pm.HasCurrency("CN", 352) || pm.HasCurrency("TK", 0));
		}
	}

	[Fact]
	public void A5_XPCrossesLevelThresholds()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = LogIn(scene, () =>
			{
				PlayFabPlayer player = Player();
				player.Statistics["XPLevel"] = 1;
				player.ReadOnlyData["XPCurrent"] = "190";
			}).PlayfabManager;
			int changes = 0;
			pm.RegisterCurrencyChanged("XP", () => changes++);
			// Worked through from the expected values: level 1 needs 200, so 10 takes 190 to the
			// next level; level 2 needs 400; level 3 needs 600, which leaves 5 of 600. That is two
			// level-ups but a single XP delegate call.
			pm.AddXP(10 + 400 + 5);

			Assert.Equal(new[] { 3, 2, 1, 1 }, new[] { pm.XPLevel, pm.LevelUpPending, pm.XPPreviousLevel, changes });
			Assert.Equal(new[] { 5f / 600f, 190f / 200f, 190f }, new[] { pm.XPProgress, pm.XPPreviousProgress, pm.XPPreviousPoints });

			// Clearing NeedLevelUp consumes one pending level: pending goes from 2 to 1 and the
			// previous level from 1 to 2. Because one level is still pending, NeedLevelUp reads
			// true again.
			pm.NeedLevelUp = false;
			Assert.True(pm.NeedLevelUp);
			Assert.Equal(new[] { 1, 2 }, new[] { pm.LevelUpPending, pm.XPPreviousLevel });
		}
	}

	[Fact]
	public void A6_PricesRewardsAndCategoryUnlocks()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = LogIn(scene, () =>
			{
				PlayFabPlayer player = Player();
				player.ReadOnlyData["VipExpiry"] = DateTime.UtcNow.AddDays(3).ToString("yyyy-MM-ddTHH:mm:ss");
				// One Buggy bought twice in category C. This gives the count of 2 against a
				// requirement of 3, which leaves 1 remaining and the requirement unmet.
				player.UserData["Cars"] = "{\"C\": [{\"Buggy\": 2}]}";
			}).PlayfabManager;
			string currency;
			uint amount;
			string[] currencies;
			uint[] amounts;

			Assert.True(pm.IsVip);
			Assert.True(pm.GetPriceForItem("CHESTCAR2V3", out currency, out amount));
			Assert.Equal(("CN", 600u), (currency, amount));
			Assert.True(pm.GetPriceForItem("COINPACK1", out currency, out amount));
			Assert.Equal(("GM", 10u), (currency, amount));
			// GEMPACK1 has no virtual-currency price, so the lookup fails.
			Assert.False(pm.GetPriceForItem("GEMPACK1", out currency, out amount));
			Assert.Equal(2, pm.GetCurrencyRewardForItem("STARTERPACK", out currencies, out amounts));
			Assert.Equal(new[] { "CN", "GM" }, currencies);
			Assert.Equal(new uint[] { 2000, 50 }, amounts);
			Assert.Equal(new uint[] { 1000, 0 }, new[] { pm.GetCurrencyRewardOfTypeForItem("COINPACK1", "CN"), pm.GetCurrencyRewardOfTypeForItem("COINPACK1", "GM") });

			UIGetPrice.ItemID common = UIGetPrice.ItemID.CHESTCAR2V3;
			Assert.Equal(new[] { 2, 3, 1 }, new[] { pm.BoughtFromCategory(common), pm.RequiredForCategory(common), pm.RemainingForCategory(common) });
			Assert.False(pm.HasCategoryRequirement(common));
			// CHESTCAR1V3 requires 0 cars (see A2), so its requirement is met with none bought.
			Assert.True(pm.HasCategoryRequirement(UIGetPrice.ItemID.CHESTCAR1V3));
			Assert.True(pm.HasFoundCar("Buggy"));
			Assert.False(pm.HasFoundCar("Tank"));
		}
	}

	[Fact]
	public void A7_ServerActionsSendTheirCallsAndApplyTheAnswers()
	{
		using (var scene = new Scene())
		{
			Bootstrap b = LogIn(scene, () => PlayFabClientAPI.Title.Currencies["GM"] = 30);
			PlayfabManager pm = b.PlayfabManager;
			var sent = new Dictionary<string, JsonObject>();
			// Each handler records the parameters it receives under the function's name and
			// returns the given answer. The 13 names registered here are why sent.Count must be
			// 13: every function was called at least once.
			Action<string, object> cloud = (name, answer) => PlayFabClientAPI.RegisterCloudScript(name, p => { sent[name] = p; return answer; });
			cloud("finishTutorial", new { success = true, item = "CAR0", body = "Buggy,1,0", components = "", custom = "2,1,0,0", facade = "0,0,0" });
			cloud("rollNewCar", new { success = true, item = "CAR1", body = "Buggy,0,0", components = "", custom = "0,0,0,0", facade = "0,0,0", currencyKey = "GM", currencyAmount = 25 });
			cloud("purchaseContainer", new { success = true, item = "WHEEL3", currencyKey = "CN", currencyAmount = 40 });
			cloud("upgradeCar", new { success = true, itemID = "CAR1", rarity = "R", perk = "ARMOR", perkSlot = "A", currencyKey = "GM", currencyAmount = 5 });
			cloud("buySlot", new { success = true, amount = 2 });
			cloud("scrapCar", new { success = true, XPLevel = 0, XPCurrent = 0 });
			cloud("uploadCar", new { item = "CAR2" });
			foreach (string name in new[] { "changeTeam", "addPerk", "updateCar", "selectCar", "giveXP", "comboUpdate" })
			{
				cloud(name, new { success = true });
			}
			var answers = new List<string>();
			// Sent as OldTeam in finishTutorial's parameters, checked at the end.
			b.m_tutorialJoinTeam = 2;

			Assert.True(pm.TryPurchaseCurrency("COINPACK1", ok => answers.Add("coins " + ok)));
			pm.FinishTutorial((car, ok) => answers.Add("tutorial " + car[0]));
			pm.PurchaseCarContainer("CHESTCAR2V3", (car, ok) => answers.Add("car " + car[0]));
			// Frames run here so that coinsAfterPack holds the balance after the first three
			// answers: the coin pack gives the 1000 that COINPACK1 rewards in A6.
			Scene.Frames(2);
			int coinsAfterPack = pm.Coins;
			pm.PurchaseContainer("CHEST1", (item, ok) => answers.Add("container " + item));
			pm.UpgradeCar("CAR1", (ok, id, rarity, perk) => answers.Add("upgrade " + id + rarity + perk));
			pm.BuySlot(ok => answers.Add("slot " + ok));
			pm.RemoveInventoryItem("CAR0", ok => answers.Add("scrap " + ok));
			pm.ChangeTeam(1, ok => answers.Add("team " + ok));
			pm.AddPerk("CAR1", "ARMOR", ok => answers.Add("perk " + ok));
			pm.UpdateCar("CAR1", "0,0,0,0");
			pm.SelectCar("CAR1");
			pm.GiveXP(30);
			pm.OnCombo("combo");
			pm.UploadCurrentCar();
			Scene.Frames(2);

			// The answers list in this order shows each callback fired, and in the order the calls
			// were made.
			Assert.Equal(new[] { "coins True", "tutorial CAR0", "car CAR1", "container WHEEL3", "upgrade CAR1RARMOR", "slot True", "scrap True", "team True", "perk True" }, answers);
			Assert.Equal(new[] { 1000, 40, 2, 4, 2, 2 }, new[] { coinsAfterPack, pm.Coins, pm.Gems, b.InventoryManager.CarSlots, pm.Team, pm.BoughtFromCategory(UIGetPrice.ItemID.CHESTCAR2V3) });
			Assert.True(pm.DoneTutorial);
			CarInstanceDefinition upgraded = b.InventoryManager.Find("CAR1");
			Assert.Equal(("R", "A"), (upgraded.m_rarity, upgraded.m_perkSlots));
			Assert.Contains("ARMOR", upgraded.m_perks);
			Assert.Equal("CAR2", b.InventoryManager.CurrentCar.m_playfabID);
			Assert.Equal(13, sent.Count);
			// Whole numbers in the sent parameters are ulong. The expected values are written as
			// 2UL and so on because boxed int and ulong are never equal.
			Assert.Equal(new object[] { 2UL, 1UL, 30UL, "Buggy,1,0,C", "CAR1", "combo" }, new[] { sent["finishTutorial"]["OldTeam"], sent["changeTeam"]["NewTeam"], sent["giveXP"]["XP"], sent["uploadCar"]["CoreComps"], sent["selectCar"]["Car"], sent["comboUpdate"]["data"] });
		}
	}

	[Fact]
	public void A7_FailedServerActionsReportFailure()
	{
		using (var scene = new Scene())
		{
			Bootstrap b = LogIn(scene, () => { });
			PlayfabManager pm = b.PlayfabManager;
			// Only buySlot is registered, and it answers failure. The other calls have no handler
			// in this test.
			PlayFabClientAPI.RegisterCloudScript("buySlot", p => new { success = false });
			var answers = new List<bool>();

			// The purchase is refused up front and its callback never runs. That is why the six
			// answers come from the six later calls.
			Assert.False(pm.TryPurchaseCurrency("COINPACK1", answers.Add));
			pm.BuySlot(answers.Add);
			// Folding the returned item or car into the bool also checks that a failure gives an
			// empty item and a null car, not just false.
			pm.PurchaseContainer("CHEST1", (item, ok) => answers.Add(ok || item != string.Empty));
			pm.PurchaseCarContainer("CHESTCAR1V3", (car, ok) => answers.Add(ok || car != null));
			pm.FinishTutorial((car, ok) => answers.Add(ok || car != null));
			pm.UpgradeCar("CAR1", (ok, id, rarity, perk) => answers.Add(ok));
			pm.ChangeTeam(1, answers.Add);
			Scene.Frames(2);

			Assert.Equal(new bool[6], answers);
			// Nothing changes on failure: the slot count stays at 3 and the single starting car
			// and zero gems are untouched.
			Assert.Equal(new[] { 3, 1, 0 }, new[] { b.InventoryManager.CarSlots, b.InventoryManager.CarCount, pm.Gems });
			Assert.False(pm.DoneTutorial);
		}
	}

	[Fact]
	public void A8_HeadStartsPickedPricedAndCleared()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = LogIn(scene, () => { }).PlayfabManager;
			pm.AddHeadStartReward(PlayfabManager.HeadStartRewards.Weapon, "Rockets");
			pm.AddHeadStartReward(PlayfabManager.HeadStartRewards.Shield, string.Empty);
			// A second Weapon replaces Rockets, so the list keeps one type/value pair per reward
			// type.
			pm.AddHeadStartReward(PlayfabManager.HeadStartRewards.Weapon, "Laser");
			Assert.Equal(new[] { "Weapon", "Laser", "Shield", "" }, pm.GetHeadStartString());
			Assert.True(pm.HeadStartHaveShield);
			Assert.Equal("HeadStart", pm.PlacementForHeadstart(PlayfabManager.HeadStartRewards.Shield));
			pm.SetCurrency("CN", 200);
			// Worked through: Weapon costs 150 and Shield 0 (see A2), so 200 - 150 = 50.
			pm.TakeCostForHeadStart();
			Assert.Equal(50, pm.Coins);

			// Only the shield pair survives this clear; the full clear below removes it too.
			pm.ClearHeadStartRewardsExceptShield();
			Assert.Equal(new[] { "Shield", "" }, pm.GetHeadStartString());
			pm.ClearHeadStartRewards();
			Assert.Empty(pm.GetHeadStartString());
			Assert.False(pm.HeadStartHaveShield);
		}
	}

	[Fact]
	public void A9_DailyGemsShareRewardAndAdCount()
	{
		using (var scene = new Scene())
		{
			Bootstrap b = LogIn(scene, () => Player().ReadOnlyData["DailyGems"] = Today + ",5");
			PlayfabManager pm = b.PlayfabManager;
			int loaded = pm.GetDailyGemsCollected();
			int before = GameServices.UnlockedAchievements.Count;
			pm.SetDailyGems(int.Parse(Today), 4, 5);
			pm.AddDailyGemCollected();
			pm.AddDailyGemCollected();
			// With 4 collected and a maximum of 5, two more adds would make 6, but the count stops
			// at 5.
			int capped = pm.GetDailyGemsCollected();
			List<string> achieved = GameServices.UnlockedAchievements.GetRange(before, GameServices.UnlockedAchievements.Count - before);
			// Achievements earned here are cut back out of the static list so that later tests
			// start from the same count.
			GameServices.UnlockedAchievements.RemoveRange(before, achieved.Count);
			// An earlier day resets the collected count, so GetDailyGemsCollected gives 0.
			pm.SetDailyGems(20000101, 3, 5);
			Assert.Equal(new[] { 2, 5, 2, 0 }, new[] { loaded, capped, pm.Gems, pm.GetDailyGemsCollected() });
			Assert.Equal(new[] { Achievement.CITY_CRUISER, Achievement.CITY_CRUISER }, achieved);

			PlayFabClientAPI.RegisterCloudScript("GiveCoinForShare", p => new { success = true, currentDate = Today });
			PlayFabClientAPI.RegisterCloudScript("watchAd", p => new { success = true, watched = 5, currentDate = Today });
			Advertising.MakeRewardedAdReady("Shop", true);
			bool adBefore = b.AdManager.IsRewardedAdAvailable("Shop");
			var answers = new List<bool>();
			pm.ShareForCoins(answers.Add);
			pm.WatchAd(answers.Add);
			Scene.Frames(2);
			bool adAfter = b.AdManager.IsRewardedAdAvailable("Shop");
			Advertising.ShowRewardedAd("Shop");
			Scene.Frames(1);

			// Sharing on the date the answer names turns WillGetCoinsForSharing off. The Shop ad
			// is ready before the calls and not after them.
			Assert.Equal(new[] { true, true, true, false, false }, new[] { answers[0], answers[1], adBefore, adAfter, pm.WillGetCoinsForSharing });
			// 150 equals the HowManyCoinsForShare value asserted in A2.
			Assert.Equal(150, pm.Coins);
		}
	}
}
