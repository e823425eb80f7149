/*
 * Exercises the back-end manager through the PlayFab client API and purchasing classes. Each test
 * opens a Scene, logs in through Bootstrap, and edits the current player's server data directly.
 * It then asks the manager to reload and steps frames so the queued calls finish. Static switches
 * such as UnityPurchasing.PurchasesSucceed and PlayFabClientAPI.AcceptReceipts, PlayerPrefs keys
 * and title data outlive a single test, so tests that touch them restore them afterwards. Expected
 * values are traced from the data each test writes, such as the JSON stats strings or the 100 gems
 * passed with a receipt.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class BackEndTests
{
	// Logs in as Scene.Bootstrap does, after setUp has done the inspector's and the device's part.
	static Bootstrap LogIn(Scene scene, Action<Bootstrap> setUp)
	{
		Bootstrap bootstrap = scene.Bootstrap(true, setUp);
		// Every caller relies on the login having finished inside Bootstrap, so a failed
		// connection stops the test here rather than in a later, less telling assert.
		Assert.True(bootstrap.PlayfabManager.Connected);
		return bootstrap;
	}

	/// <summary>
	/// Gives the purchaser a one-product catalogue at 0.99; it is called from LogIn's setUp
	/// callbacks, so the lists are set before the login completes.
	/// </summary>
	static void SellProduct(Purchaser purchaser, string id)
	{
		Scene.Set(purchaser, "m_productIds", new List<string> { id });
		Scene.Set(purchaser, "m_prices", new List<float> { 0.99f });
	}

	static Product Buy(Purchaser purchaser, string id)
	{
		Product bought = null;
		// Purchases succeed only for the duration of this call; the finally puts the static switch
		// back even when the purchase throws, so later tests still see failing purchases.
		UnityPurchasing.PurchasesSucceed = true;
		try
		{
			purchaser.BuyProductID(id, p => bought = p, () => { });
			Scene.Frames(3);
		}
		finally
		{
			UnityPurchasing.PurchasesSucceed = false;
		}
		// Three frames are allowed for the success callback; a null product after them means the
		// purchase never completed.
		Assert.NotNull(bought);
		return bought;
	}

	[Fact]
	public void A10_StatisticsAndHistoryLoad()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = scene.Bootstrap().PlayfabManager;
			PlayFabPlayer player = PlayFabClientAPI.CurrentPlayer;
			// With SCR holding m 900 and t 2500, the max and total getters below return those
			// numbers, and Kills, absent from the JSON, reads as 0.
			player.UserData["Stats"] = "{\"SCR\":{\"m\":900,\"t\":2500}}";
			// The Cars entry with Buggy:2 makes Buggy count as found and gives 2 bought from the
			// COMMON shop category.
			player.UserData["Cars"] = "{\"C\":[{\"Buggy\":2}]}";
			player.UserData["Perks"] = "[\"ARMOR\"]";
			var car = new ItemInstance() { ItemId = "CAR", ItemInstanceId = "CAR1", CustomData = new Dictionary<string, string>() { { "Body", "Buggy,0,0" }, { "Custom", "0,0,0,0" }, { "Facade", "0,0,0" } } };
			player.Inventory.Add(car);

			bool? loaded = null;
			// IsUpdatingStatistics is set as soon as the update starts and is cleared when the
			// callback reports success two frames later.
			pm.UpdateStatistics(ok => loaded = ok);
			Assert.True(pm.IsUpdatingStatistics);
			Scene.Frames(2);
			Assert.True(loaded);
			Assert.False(pm.IsUpdatingStatistics);
			Assert.Equal(900, pm.GetMaxStatistic(PlayfabManager.Statistics.Score));
			Assert.Equal(2500, pm.GetTotalStatistic(PlayfabManager.Statistics.Score));
			Assert.Equal(0, pm.GetTotalStatistic(PlayfabManager.Statistics.Kills));
			Assert.True(pm.HasFoundCar("Buggy"));
			Assert.Equal(2, pm.BoughtFromCategory(CarMakeAndModel.ShopCategory.COMMON));
			Assert.True(pm.HasFoundPerk("ARMOR"));

			// A reload of the account takes the best score from the stats.
			pm.RequestUserData();
			Scene.Frames(2);
			Assert.False(pm.IsBestScore(800));
			Assert.True(pm.IsBestScore(1000));
			Assert.Equal(1000, pm.BestScore(0));

			// Per-car statistics are read from the item's CustomData Stats JSON; after
			// UpdateStatsForCar the car found by instance id exposes KIL as 5.
			car.CustomData["Stats"] = "{\"KIL\":5}";
			Bootstrap.Instance.InventoryManager.UpdateStatsForCar("CAR1");
			Scene.Frames(2);
			Assert.Equal(5, Bootstrap.Instance.InventoryManager.Find("CAR1").m_statistics["KIL"].AsInt);
		}
	}

	[Fact]
	public void A11_VipFromReceiptIsSentOnlyWhenNewer()
	{
		using (var scene = new Scene())
		{
			string sent = null;
			Bootstrap bootstrap = LogIn(scene, b =>
			{
				// The setUp marks VIP_MONTH as a VIP product and hooks the vipUpdate cloud script
				// so the test can read the expiry the client sends.
				SellProduct(b.Purchaser, "VIP_MONTH");
				Scene.Set(b.Purchaser, "m_vipProductIds", new List<string> { "VIP_MONTH" });
				PlayFabClientAPI.RegisterCloudScript("vipUpdate", p => { sent = (string)p["ExpiryDate"]; return new { success = true }; });
			});
			PlayfabManager pm = bootstrap.PlayfabManager;
			Assert.False(pm.IsVip);

			Buy(bootstrap.Purchaser, "VIP_MONTH");
			Assert.True(pm.IsVip);
			// VIP status is also carried in bit 0 of FlairBits.
			Assert.Equal(1, pm.FlairBits & 1);
			// A month of VIP is expected as 30 days from now; the one-minute window allows for
			// time passing between the purchase and this check.
			Assert.InRange(DateTime.Parse(sent), DateTime.UtcNow.AddDays(30).AddMinutes(-1), DateTime.UtcNow.AddDays(30));

			// The server already holds a later expiry: the receipt's is not sent again.
			sent = null;
			// 60 days ahead is later than the 30 days from the receipt, so the reload must keep
			// VIP without calling vipUpdate again.
			PlayFabClientAPI.CurrentPlayer.ReadOnlyData["VipExpiry"] = DateTime.UtcNow.AddDays(60).ToString("yyyy-MM-ddTHH:mm:ss");
			pm.RequestUserData();
			Scene.Frames(3);
			Assert.True(pm.IsVip);
			Assert.Null(sent);
		}
	}

	[Fact]
	public void A12_DisconnectDataHandedOverOnceAndRemoved()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = scene.Bootstrap().PlayfabManager;
			PlayFabPlayer player = PlayFabClientAPI.CurrentPlayer;
			// Loading the account hands this DC record over and deletes the key from the server
			// data, even with no callback attached yet.
			player.UserData["DC"] = "{\"XP\":40,\"S\":1500}";
			pm.RequestUserData();
			Scene.Frames(3);
			Assert.False(player.UserData.ContainsKey("DC"));

			var got = new List<string>();
			// The callback is attached only after the load, yet still gets the held values; it
			// gets them only once, since the second retrigger adds nothing.
			pm.DisconnectDataReceivedCallback = (xp, score) => got.Add(xp + "/" + score);
			pm.RetriggerDCCheck();
			pm.RetriggerDCCheck();
			Assert.Equal(new[] { "40/1500" }, got);

			// With a callback already set, the next DC record goes straight to it on reload,
			// including an XP of 0, and the key is removed again.
			player.UserData["DC"] = "{\"XP\":0,\"S\":700}";
			pm.RequestUserData();
			Scene.Frames(3);
			Assert.Equal(new[] { "40/1500", "0/700" }, got);
			Assert.False(player.UserData.ContainsKey("DC"));
		}
	}

	[Fact]
	public void A13_NicknameSetOrRefused()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = scene.Bootstrap().PlayfabManager;
			// Another player already showing Taken makes that name unavailable.
			PlayFabClientAPI.Players["other"] = new PlayFabPlayer() { PlayFabId = "OTHER", DisplayName = "Taken" };
			var answers = new List<string>();
			pm.AttemptSetNickname("Ace", (name, ok) => answers.Add(name + ":" + ok));
			Scene.Frames(2);
			pm.AttemptSetNickname("Taken", (name, ok) => answers.Add(name + ":" + ok));
			Scene.Frames(2);

			// A refused name comes back as an empty string with false; the accepted name is kept
			// both on the manager and in the server's display name.
			Assert.Equal(new[] { "Ace:True", ":False" }, answers);
			Assert.Equal("Ace", pm.Nickname);
			Assert.Equal("Ace", PlayFabClientAPI.CurrentPlayer.DisplayName);
		}
	}

	[Fact]
	public void A14_RefusedReceiptKeptUntilRetrySucceeds()
	{
		using (var scene = new Scene())
		{
			try
			{
				Bootstrap bootstrap = LogIn(scene, b =>
				{
					// Clears failed receipts stored by earlier runs so the count starts at zero.
					PlayerPrefs.DeleteKey("FailedReceipts");
					SellProduct(b.Purchaser, "GEMPACK1");
				});
				PlayfabManager pm = bootstrap.PlayfabManager;
				Product product = Buy(bootstrap.Purchaser, "GEMPACK1");

				PlayFabError refused = null;
				// AcceptReceipts is still off, so the server refuses the receipt; the client keeps
				// it and records the count of 1 in the FailedReceipts preference.
				pm.ValidateReceipt(product.receipt, product.metadata.isoCurrencyCode, product.metadata.localizedPrice, 100, o => { }, (o, e) => refused = e);
				Scene.Frames(2);
				Assert.Equal(PlayFabErrorCode.InvalidReceipt, refused.Error);
				Assert.Equal(1, pm.FailedReceiptCount);
				Assert.Equal(1, PlayerPrefs.GetInt("FailedReceipts"));

				var retries = new List<string>();
				// A retry while receipts are still refused leaves the stored receipt in place.
				pm.RetryFailedReceipts((done, total) => retries.Add(done + "/" + total));
				Scene.Frames(2);
				Assert.Equal(1, pm.FailedReceiptCount);

				// From here receipts validate, so the second retry succeeds.
				PlayFabClientAPI.AcceptReceipts = true;
				int gems = pm.Gems;
				pm.RetryFailedReceipts((done, total) => retries.Add(done + "/" + total));
				Scene.Frames(2);
				// Across both retries the progress callback reports exactly 0 of 1 then 1 of 1,
				// and the success grants the 100 gems passed with the receipt and empties the
				// store.
				Assert.Equal(new[] { "0/1", "1/1" }, retries);
				Assert.Equal(0, pm.FailedReceiptCount);
				Assert.Equal(0, PlayerPrefs.GetInt("FailedReceipts"));
				Assert.Equal(gems + 100, pm.Gems);
			}
			finally
			{
				// The switch and the preference are shared with other tests, so both are reset
				// even after a failed assert.
				PlayFabClientAPI.AcceptReceipts = false;
				PlayerPrefs.DeleteKey("FailedReceipts");
			}
		}
	}

	[Fact]
	public void A15_FacebookLinkAndSwitchAnswerNotLinked()
	{
		using (var scene = new Scene())
		{
			PlayfabManager pm = scene.Bootstrap().PlayfabManager;
			string id = pm.PlayFabID;
			var answers = new List<string>();
			// With no Facebook login, link, force-link and force-switch all answer false, false,
			// and the account keeps the PlayFab id it had.
			pm.LinkAccounts((a, b) => answers.Add("link " + a + b));
			pm.ForceLinkCurrentProfile((a, b) => answers.Add("force " + a + b));
			pm.ForceSwitchCurrentProfile((a, b) => answers.Add("switch " + a + b));
			Scene.Frames(3);

			Assert.Equal(new[] { "link FalseFalse", "force FalseFalse", "switch FalseFalse" }, answers);
			Assert.False(pm.IsFacebookLinked);
			Assert.Equal(id, pm.PlayFabID);
		}
	}

	[Fact]
	public void A16_PushTokenRegisteredAfterLogin()
	{
		using (var scene = new Scene())
		{
			// The device token is set in setUp, before the login finishes; the push registration
			// follows within three frames, and the token is cleared afterwards so other tests log
			// in without one.
			LogIn(scene, b => PlayFabGoogleCloudMessaging.DeviceToken = "gcm-token");
			Scene.Frames(3);
			Assert.Equal("gcm-token", PlayFabClientAPI.CurrentPlayer.PushToken);
			PlayFabGoogleCloudMessaging.DeviceToken = null;
		}
	}

	[Fact]
	public void A17_ResumeRefetchesTitleDataAndNewsOnceStale()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			PlayfabManager pm = bootstrap.PlayfabManager;
			// This wait of 10 is compared against the last-fetch time that is moved 11 minutes
			// back below.
			Scene.Set(pm, "m_titleDataWaitTime", 10f);
			string ticker = pm.TickerBody;
			PlayFabClientAPI.Title.TitleData["Ticker"] = "Resumed";
			PlayFabClientAPI.Title.News.Insert(0, new TitleNewsItem() { NewsId = "A17", Title = "Back", Body = "{\"text\":\"Welcome back\"}" });

			// Resuming right after login counts as fresh, so the ticker keeps its old text even
			// though the title data changed.
			bootstrap.gameObject.SendMessage("OnApplicationPause", false);
			Scene.Frames(3);
			Assert.Equal(ticker, pm.TickerBody);

			// Moving the last fetch 11 minutes back makes the title data stale; the next resume
			// picks up the new ticker, and the inserted news item is the only unread one.
			Scene.Set(pm, "m_lastReceivedTitleData", DateTime.Now.AddMinutes(-11));
			bootstrap.gameObject.SendMessage("OnApplicationPause", false);
			Scene.Frames(3);
			Assert.Equal("Resumed", pm.TickerBody);
			Assert.Equal("A17", Assert.Single(pm.m_unreadNews).m_id);
			// Reset undoes the edits to the static title data and news so they do not reach later
			// tests.
			PlayFabClientAPI.Reset();
		}
	}
}
