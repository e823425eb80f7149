/*
 * Builds UI objects in code and checks what they show. The objects are store pack buttons, a
 * gradient mesh effect, inventory tiles, the leader bonus, the level-up sequence, perk screens,
 * ping and poor-connection warnings, platform hiding, smash events, menu props and rarity text.
 * Most tests create a component inactive, wire its private fields with Scene.Set, then activate it
 * so its start-up code finds everything in place. They step frames with Scene.Frames, often with a
 * fixed frame time, to drive timed animation. Static state such as purchase and receipt switches,
 * Photon's round-trip time, Application.platform and imported combos is restored in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class HudTests
{
	/// <summary>
	/// Parenting without keeping world position makes the child's transform local to the parent;
	/// the child's own active flag is then set.
	/// </summary>
	static GameObject Child(GameObject parent, string name, bool active = true)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Child(parent, name, active).AddComponent<T>();
	}

	static List<GameObject> ActiveChildren(Transform parent)
	{
		// Only direct children whose own active flag is set are listed, whatever the parent's
		// state, so templates the code under test has switched off are left out.
		return parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf).ToList();
	}

	// The Bootstrap with the store selling one product, logged in.
	static Bootstrap Shop(Scene scene, string product)
	{
		// The store sells the one product at 4.99, which the price label later shows as USD 4.99.
		return scene.Bootstrap(true, b =>
		{
			Scene.Set(b.Purchaser, "m_productIds", new List<string> { product });
			Scene.Set(b.Purchaser, "m_prices", new List<float> { 4.99f });
		});
	}

	static UIIAPHandler PackButton(Scene scene, string product, out Text price, out List<UIMenuGenericMessagePopUp> messages)
	{
		// The manager gets a hidden loading template and a generic template whose four text fields
		// exist, so either popup can be cloned.
		var manager = scene.Add<UIBlockingMessageManager>("Messages");
		manager.m_loadingSwirlMessageTemplate = Add<UIMenuGenericMessagePopUp>(manager.gameObject, "Loading", false);
		var generic = Add<UIMenuGenericMessagePopUp>(manager.gameObject, "Generic", false);
		foreach (string field in new[] { "m_title", "m_heading", "m_body", "m_buttonText" })
			Scene.Set(generic, field, Add<Text>(generic.gameObject, field));
		Scene.Set(manager, "m_genericMessageTemplate", generic);
		// The manager's message list is read once and checked after each later step.
		messages = Scene.Get<List<UIMenuGenericMessagePopUp>>(manager, "m_messages");

		// The handler is created inactive so its fields are set before it activates and fills the
		// price text.
		var handler = scene.Add<UIIAPHandler>("Buy", false);
		price = Add<Text>(handler.gameObject, "Price");
		Scene.Set(handler, "m_id", product);
		Scene.Set(handler, "m_priceText", price);
		Scene.Set(handler, "m_blockingMessageManager", manager);
		handler.gameObject.SetActive(true);
		return handler;
	}

	[Fact]
	public void D12_UnpaidPackPurchaseShowsFailure()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = Shop(scene, "STARTERPACK");
			int coins = bootstrap.PlayfabManager.Coins;
			UIIAPHandler handler = PackButton(scene, "STARTERPACK", out Text price, out var messages);
			Assert.Equal("USD 4.99", price.text);

			// With purchases failing, only the loading popup shows at first; two frames later it
			// is replaced by a single generic popup reading Purchase Failed, and coins stay the
			// same.
			handler.StartPurchase();
			Assert.Equal("Loading(Clone)", Assert.Single(messages).name);
			Scene.Frames(2);

			Assert.Equal("Purchase Failed", Scene.Get<Text>(Assert.Single(messages), "m_body").text);
			Assert.Equal(coins, bootstrap.PlayfabManager.Coins);
		}
	}

	[Fact]
	public void D12_PaidPackWithValidReceiptGrantsItsCurrencies()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = Shop(scene, "STARTERPACK");
			UIIAPHandler handler = PackButton(scene, "STARTERPACK", out Text price, out var messages);
			int coins = bootstrap.PlayfabManager.Coins, gems = bootstrap.PlayfabManager.Gems;
			// Both switches are static: purchases succeed and receipts validate only inside this
			// try, and the finally switches them back.
			UnityPurchasing.PurchasesSucceed = true;
			PlayFabClientAPI.AcceptReceipts = true;
			try
			{
				handler.StartPurchase();
				Scene.Frames(5);
			}
			finally
			{
				UnityPurchasing.PurchasesSucceed = false;
				PlayFabClientAPI.AcceptReceipts = false;
			}

			// A granted STARTERPACK adds 2000 coins and 50 gems and leaves no popup open.
			Assert.Empty(messages);
			Assert.Equal(coins + 2000, bootstrap.PlayfabManager.Coins);
			Assert.Equal(gems + 50, bootstrap.PlayfabManager.Gems);
		}
	}

	[Fact]
	public void D13_GradientColoursVerticesBottomToTop()
	{
		using (var scene = new Scene())
		{
			var gradient = scene.Add<UIImageGradient>("Bar");
			gradient.gameObject.AddComponent<Image>();
			gradient.SetColors(Color.red, Color.blue);
			var helper = new VertexHelper();
			// Vertices sit at y 0, 100 and 25, so the mesh spans 0 to 100.
			foreach (float y in new[] { 0f, 100f, 25f })
				helper.AddVert(new UIVertex { position = new Vector3(0, y, 0) });
			helper.AddTriangle(0, 1, 2);

			gradient.ModifyMesh(helper);

			var v = new UIVertex();
			helper.PopulateUIVertex(ref v, 0);
			// The bottom vertex takes the second colour, blue, and the top vertex the first, red.
			Assert.Equal(new Color32(0, 0, 255, 255), v.color);
			helper.PopulateUIVertex(ref v, 1);
			Assert.Equal(new Color32(255, 0, 0, 255), v.color);
			helper.PopulateUIVertex(ref v, 2);
			// y 25 is a quarter of the way up, so red is about 0.25 × 255 ≈ 64 and blue about 191,
			// with one step allowed either way for rounding.
			Assert.InRange(v.color.r, 63, 64);
			Assert.InRange(v.color.b, 191, 192);
		}
	}

	[Fact]
	public void D14_ItemTileShowsLockAndEquipsOrUnequips()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			InventoryManager inventory = bootstrap.InventoryManager;
			// The unequip entry comes first in the aerial list, so Flag sits at index 1.
			var none = ScriptableObject.CreateInstance<EquipItemProperties>();
			none.name = "NoAerial";
			var aerial = ScriptableObject.CreateInstance<EquipItemProperties>();
			aerial.name = "Flag";
			aerial.m_group = none.m_group = InventoryManager.ItemGroup.Aerials;
			aerial.m_unlockable = true;
			Scene.Set(inventory, "m_aerialItems", new List<EquipItemProperties> { none, aerial });

			var tile = scene.Add<UIInventoryItemButton>("Tile");
			var front = Add<Image>(tile.gameObject, "Front");
			var back = Add<Image>(tile.gameObject, "Back");
			var renderer = Add<MeshRenderer>(tile.gameObject, "Mesh");
			var sticker = Child(tile.gameObject, "New");
			var locked = new Material(Shader.Find("Locked"));
			Scene.Set(tile, "m_rarityText", Add<Text>(tile.gameObject, "Rarity"));
			Scene.Set(tile, "m_frontImage", front);
			Scene.Set(tile, "m_backImage", back);
			Scene.Set(tile, "m_mesh", renderer.gameObject.AddComponent<MeshFilter>());
			Scene.Set(tile, "m_meshRenderer", renderer);
			Scene.Set(tile, "m_newSticker", sticker);
			Scene.Set(tile, "m_lockedMaterial", locked);
			Scene.Set(tile, "m_warning", Child(tile.gameObject, "Warning"));
			Scene.Set(tile, "m_unequipItem", none);

			// While locked, the tile appends ! to the rarity text, greys the back to 0.6, uses the
			// locked material and hides the new sticker.
			tile.SetUpButton(Color.white, true, "New Accessory", new Mesh(), aerial);
			Assert.Equal("New Accessory!", Scene.Get<Text>(tile, "m_rarityText").text);
			Assert.Equal(new Color(0.6f, 0.6f, 0.6f, 1), back.color);
			Assert.Same(locked, renderer.sharedMaterial);
			Assert.False(sticker.activeSelf);

			inventory.AddItem(aerial);
			// Once owned and unlocked, the unseen item shows the new sticker; equipping sets the
			// car's aerial to 1 and marks the item seen, which hides the sticker.
			tile.SetUpButton(Color.white, false, "", new Mesh(), aerial);
			Assert.True(sticker.activeSelf);
			tile.EquipItem();
			Assert.True(inventory.IsEquipped(aerial));
			Assert.Equal(1, inventory.CurrentCar.m_aerial);
			Assert.False(sticker.activeSelf);

			// Equipping a tile set up with the unequip entry clears the aerial to -1.
			tile.SetUpButton(Color.white, true, "", new Mesh(), none);
			tile.EquipItem();
			Assert.Equal(-1, inventory.CurrentCar.m_aerial);
		}
	}

	[Fact]
	public void D15_LeaderBonusShowsTimesAndHides()
	{
		using (var scene = new Scene())
		{
			var bonus = scene.Add<UILeaderBonus>("LeaderBonus", false);
			GameObject holder = Child(bonus.gameObject, "Holder");
			var fill = Add<Image>(holder, "Timer");
			var text = Add<Text>(holder, "Text");
			Scene.Set(bonus, "m_leaderBonusHolder", holder.transform);
			// Linear curves make the scale run from 0 to 1 over 0.3 seconds and the wobble last 1
			// second.
			Scene.Set(bonus, "m_scaleCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Scene.Set(bonus, "m_scaleTime", 0.3f);
			Scene.Set(bonus, "m_wobbleCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Scene.Set(bonus, "m_wobbleFactor", 10f);
			Scene.Set(bonus, "m_wobbleTime", 1f);
			Scene.Set(bonus, "m_timerFill", fill);
			Scene.Set(bonus, "m_bonusText", text);
			// Activation leaves the holder hidden until a bonus is shown.
			bonus.gameObject.SetActive(true);
			Assert.False(holder.activeSelf);

			bonus.ShowBonus("Points", 250);
			Assert.True(holder.activeSelf);
			Assert.Equal("+250 Leader Bonus", text.text);
			Assert.Equal(0, fill.fillAmount);
			// Ten frames of 0.05 seconds pass the 0.3-second scale time, so the holder is at full
			// scale, while the 1-second wobble still tilts it by more than a degree.
			Scene.Frames(10, 0.05f);
			Assert.Equal(Vector3.one, holder.transform.localScale);
			Assert.True(Quaternion.Angle(Quaternion.identity, holder.transform.localRotation) > 1);

			bonus.SetTimerFill(0.4f);
			Assert.Equal(0.4f, fill.fillAmount);
			// Pressing H hides the bonus; half a second later the holder is off.
			Input.Press(KeyCode.H);
			Scene.Frames(10, 0.05f);
			Assert.False(holder.activeSelf);
		}
	}

	[Fact]
	public void D16_LevelUpStampsMedalThenShowsRewards()
	{
		using (var scene = new Scene())
		{
			PlayfabManager playfab = scene.Bootstrap().PlayfabManager;
			// XP equal to level 0's requirement leaves exactly one level-up pending.
			playfab.AddXP(playfab.XPPointsForLevel(0));
			Assert.Equal(1, playfab.LevelUpPending);

			var sequence = scene.Add<UILevelUpSequence>("LevelUp", false);
			GameObject root = sequence.gameObject;
			var medal = Add<Text>(root, "Medal");
			var bar = Add<Image>(root, "Bar");
			var barText = Add<Text>(root, "BarText");
			var info = Child(root, "Info");
			var nextButton = Child(root, "Next");
			var blocker = Child(root, "Blocker");
			var background = Child(root, "Background");
			var pin = Child(root, "Pin", false);
			Scene.Set(sequence, "m_stamperMesh", Child(root, "Stamper").transform);
			Scene.Set(sequence, "m_stamperOffscreenPos", new Vector3(0, 500, 0));
			// Each stamp and screen phase takes 0.2 seconds, so 40 frames of 0.1 seconds are
			// enough for the stamp and the slide-in to finish.
			foreach (string time in new[] { "m_stampOnTime", "m_stampStayTime", "m_stampOfftime", "m_animateScreenTime" })
				Scene.Set(sequence, time, 0.2f);
			Scene.Set(sequence, "m_shakeableCamera", Add<UICameraShakeable>(root, "Camera"));
			Scene.Set(sequence, "m_stampEffect", ScriptableObject.CreateInstance<ForceEffect>());
			Scene.Set(sequence, "m_levelTextForMedal", new[] { medal });
			Scene.Set(sequence, "m_progressBar", bar);
			Scene.Set(sequence, "m_progressText", barText);
			Scene.Set(sequence, "m_levelInfoScreen", info.transform);
			Scene.Set(sequence, "m_firstNextButton", nextButton.transform);
			Scene.Set(sequence, "m_offsceenX", 1000f);
			Scene.Set(sequence, "m_screenCurve", AnimationCurve.Linear(0, 0, 1, 1));
			Scene.Set(sequence, "m_bigBlocker", blocker);
			Scene.Set(sequence, "m_background", background.transform);
			foreach (string effect in new[] { "m_hitEffect", "m_glowEffect", "m_confettiEffect" })
				Scene.Set(sequence, effect, pin);
			Scene.Set(sequence, "m_medalPosition", Child(info, "MedalPos").transform);
			Scene.Set(sequence, "m_confettiPosition", Child(root, "ConfettiPos").transform);
			var rewards = ScriptableObject.CreateInstance<LevelRewardList>();
			// The reward screen is expected to list level 1's New Accessory with its mesh and to
			// show Laser, given only as a pre-unlock description, among its texts.
			rewards.m_majorUnlocks.Add(new LevelRewardProperties { m_unlocksAtLevel = 1, m_description = "New Accessory", m_mesh = pin });
			rewards.m_majorUnlocks.Add(new LevelRewardProperties { m_unlocksAtLevel = 2, m_preUnlockedDesc = "Laser", m_mesh = pin });
			Scene.Set(sequence, "m_rewardList", rewards);

			var screen = Add<UILevelUpReward>(root, "RewardScreen", false);
			screen.m_nextLevelLoc = Add<Text>(screen.gameObject, "NextLevel");
			Scene.Set(screen, "m_coinReward", "You got coins");
			var rewardInfo = Add<UILevelUpRewardInfo>(screen.gameObject, "RewardInfo");
			rewardInfo.m_text = Add<Text>(rewardInfo.gameObject, "Text");
			rewardInfo.m_coinIcon = Child(rewardInfo.gameObject, "Coin", false);
			rewardInfo.m_gemIcon = Child(rewardInfo.gameObject, "Gem", false);
			rewardInfo.m_3DObjectPlacement = Child(rewardInfo.gameObject, "Placement").transform;
			Scene.Set(screen, "m_rewardTemplate", rewardInfo);
			var stamp = Add<UIRewardStamp>(screen.gameObject, "Stamp", false);
			Scene.Set(stamp, "m_amountText", Add<Text>(stamp.gameObject, "Amount"));
			Scene.Set(stamp, "m_coinIcon", Child(stamp.gameObject, "Coin"));
			Scene.Set(stamp, "m_gemIcon", Child(stamp.gameObject, "Gem"));
			Scene.Set(screen, "m_rewardStamp", stamp);
			Scene.Set(screen, "m_rewardStampLocation", Child(screen.gameObject, "StampPos").transform);
			var prize = Child(screen.gameObject, "Prize");
			Add<Text>(prize, "Text");
			Scene.Set(screen, "m_nextPrizeTemplate", prize);
			Scene.Set(sequence, "m_rewardTemplateScreen", screen);

			root.SetActive(true);
			Scene.Frames(40, 0.1f);
			// After the stamp, the medal shows 2, the bar restarts at 0 of level 1's XP, the next
			// button has slid in to x 0, the blocker is off and the background is scaled to 125.
			Assert.Equal("2", medal.text);
			Assert.Equal("0/" + playfab.XPPointsForLevel(1), barText.text);
			Assert.Equal(0, nextButton.transform.localPosition.x);
			Assert.False(blocker.activeSelf);
			Assert.Equal(125, background.transform.localScale.x);

			// Next moves on to a clone of the reward screen listing the accessory and 1000 coins
			// with a +1000 stamp. It destroys the info screen, which Unity's overloaded null check
			// reports as null, and clears the pending level-up.
			sequence.Next();
			Scene.Frames(30, 0.1f);
			UILevelUpReward shown = UnityEngine.Object.FindObjectOfType<UILevelUpReward>();
			Assert.Equal("New rewards at level 3", shown.m_nextLevelLoc.text);
			var infos = shown.GetComponentsInChildren<UILevelUpRewardInfo>();
			Assert.Equal(new[] { "New Accessory!", "You got 1000 coins!" }, infos.Select(i => i.m_text.text));
			Assert.Equal(1, infos[0].m_3DObjectPlacement.childCount);
			Assert.True(infos[1].m_coinIcon.activeSelf);
			Assert.Equal("+1000", Scene.Get<Text>(Assert.Single(shown.GetComponentsInChildren<UIRewardStamp>()), "m_amountText").text);
			Assert.Contains("Laser", shown.GetComponentsInChildren<Text>().Select(t => t.text));
			Assert.True(info == null);
			Assert.False(playfab.NeedLevelUp);
			Assert.False(blocker.activeSelf);
		}
	}

	[Fact]
	public void D17_PerkScreensListPerksAndFoundCount()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			GameObject pin = scene.New("Pin");
			var perks = new List<PerkDefinition>();
			foreach (var (name, category) in new[] { ("Magnet", PerkDefinition.Category.Bonus), ("Spikes", PerkDefinition.Category.Attack), ("Greed", PerkDefinition.Category.Bonus) })
			{
				var perk = ScriptableObject.CreateInstance<PerkDefinition>();
				perk.name = name;
				perk.m_category = category;
				perk.m_mesh = pin;
				perks.Add(perk);
			}
			Scene.Set(bootstrap.InventoryManager, "m_perks", perks);
			// Magnet in the perk history counts as found, giving 1 of 2 Bonus perks and 1 of 3
			// overall.
			Scene.Get<List<string>>(bootstrap.PlayfabManager, "m_perkHistory").Add("Magnet");

			var apply = scene.Add<UIApplyPerk>("ApplyPerk");
			var applyHolder = Child(apply.gameObject, "Holder").transform;
			Scene.Set(apply, "m_heading", Add<Text>(apply.gameObject, "Heading"));
			Scene.Set(apply, "m_description", Add<Text>(apply.gameObject, "Description"));
			Scene.Set(apply, "m_meshHolder", applyHolder);

			var menu = scene.Add<UIPerkMenu>("PerkMenu", false);
			var button = Add<UIPerkButton>(Child(menu.gameObject, "List"), "PerkButton");
			Scene.Set(button, "m_heading", Add<Text>(button.gameObject, "Heading"));
			Scene.Set(button, "m_description", Add<Text>(button.gameObject, "Description"));
			Scene.Set(button, "m_meshHolder", Child(button.gameObject, "Holder").transform);
			Scene.Set(button, "m_applyPerk", apply);
			Scene.Set(menu, "m_perkButton", button);
			foreach (string text in new[] { "m_heading", "m_infoHeading", "m_progressText" })
				Scene.Set(menu, text, Add<Text>(menu.gameObject, text));
			menu.gameObject.SetActive(true);
			Assert.False(button.gameObject.activeSelf);

			// SetUpScreen takes the category name as a string; the template button stays inactive
			// and one clone is made for each perk in that category, each holding the perk's mesh.
			menu.SetUpScreen("Bonus");
			var buttons = Scene.Get<List<UIPerkButton>>(menu, "m_perkButtons");
			Assert.Equal(new[] { "Magnet", "Greed" }, buttons.Select(b => b.m_perkDef.name));
			Assert.Equal("1/2", Scene.Get<Text>(menu, "m_progressText").text);
			Assert.Equal(1, Scene.Get<Transform>(buttons[0], "m_meshHolder").childCount);
			// Switching to Attack leaves one active button after a frame, with its one perk not
			// found.
			menu.SetUpScreen("Attack");
			Scene.Frames(1);
			Assert.Equal("0/1", Scene.Get<Text>(menu, "m_progressText").text);
			Assert.Single(ActiveChildren(button.transform.parent));

			// Choosing a perk fills the apply screen's mesh holder, and the small button places
			// one pin for the perk it is given.
			buttons[0].SetUpNextScreen();
			Assert.Equal(1, applyHolder.childCount);
			var small = scene.Add<UIPerkSmallButton>("Small");
			var pinHolder = Child(small.gameObject, "Pins").transform;
			Scene.Set(small, "m_pinHolder", pinHolder);
			small.SetUpSmallButton(perks[0]);
			Assert.Equal(1, pinHolder.childCount);

			var unlocked = scene.Add<UIPerksUnlocked>("PerksUnlocked", false);
			var list = Child(unlocked.gameObject, "List");
			var full = Child(list, "Full");
			var empty = Child(list, "Empty");
			Add<Text>(full, "Text");
			Add<Text>(empty, "Text");
			Scene.Set(unlocked, "m_fullPerk", full);
			Scene.Set(unlocked, "m_emptyPerk", empty);
			Scene.Set(unlocked, "m_heading", Add<Text>(unlocked.gameObject, "Heading"));
			unlocked.gameObject.SetActive(true);
			// Found perks come first as Full clones and the rest as Empty clones, giving the ratio
			// 1/3.
			Assert.Equal(new[] { "Full(Clone)", "Empty(Clone)", "Empty(Clone)" }, ActiveChildren(list.transform).Select(g => g.name));
			Assert.Equal("Perks Found 1/3", Scene.Get<Text>(unlocked, "m_heading").text);
			Assert.Equal(1 / 3f, unlocked.m_completionRatio);
		}
	}

	[Fact]
	public void D18_PingShownAndPoorConnectionWarns()
	{
		// RoundTripTime is static on the shared peer, so the old value is restored in finally.
		int rtt = PhotonNetwork.networkingPeer.RoundTripTime;
		try
		{
			using (var scene = new Scene())
			{
				scene.Bootstrap();
				var ping = scene.Add<UIPingDisplay>("Ping");
				Scene.Set(ping, "m_pingtext", Add<Text>(ping.gameObject, "Text"));
				var poor = scene.Add<UIPoorConnection>("PoorConnection");
				var group = Add<CanvasGroup>(poor.gameObject, "Warning", false);
				Scene.Set(poor, "m_canvasGroup", group);
				Scene.Set(poor, "m_animateAlpha", AnimationCurve.Linear(0, 0, 1, 1));

				PhotonNetwork.networkingPeer.RoundTripTime = 600;
				Scene.Frames(3, 0.1f);
				// The displayed ping is half the round-trip time: 600 shows 300 ms and 80 shows 40
				// ms.
				Assert.Equal("Ping: 300 ms", Scene.Get<Text>(ping, "m_pingtext").text);
				Assert.True(group.gameObject.activeSelf);
				// At 600 the warning turns on and fades in along the linear curve, reaching about
				// 0.3 after three frames of 0.1 seconds.
				Assert.InRange(group.alpha, 0.2f, 0.31f);

				PhotonNetwork.networkingPeer.RoundTripTime = 80;
				Scene.Frames(1);
				Assert.Equal("Ping: 40 ms", Scene.Get<Text>(ping, "m_pingtext").text);
				// A good round-trip time switches the warning off at once and sets its alpha back
				// to 0.
				Assert.False(group.gameObject.activeSelf);
				Assert.Equal(0, group.alpha);
			}
		}
		finally
		{
			PhotonNetwork.networkingPeer.RoundTripTime = rtt;
		}
	}

	[Fact]
	public void D19_PlatformHidesItsOwnObjects()
	{
		RuntimePlatform platform = Application.platform;
		try
		{
			using (var scene = new Scene())
			{
				var hider = scene.Add<UIPlatformDisabled>("Hider", false);
				GameObject ios = scene.New("RestorePurchases"), android = scene.New("GooglePlayButton");
				Scene.Set(hider, "m_disabledForIOS", new[] { ios });
				Scene.Set(hider, "m_disabledForAndroid", new[] { android });
				// The platform is set before activation, so the hider sees Android when it starts
				// and turns off only its Android list.
				Application.platform = RuntimePlatform.Android;
				hider.gameObject.SetActive(true);
				Scene.Frames(1);
				Assert.True(ios.activeSelf);
				Assert.False(android.activeSelf);
			}
		}
		finally
		{
			Application.platform = platform;
		}
	}

	[Fact]
	public void D20_SmashEventsListFoundCombos()
	{
		using (var scene = new Scene())
		{
			Bootstrap bootstrap = scene.Bootstrap();
			Scene.Set(bootstrap.ComboManager, "m_combos", new List<ComboManager.Combo> { new ComboManager.Combo { m_name = "Smash5" }, new ComboManager.Combo { m_name = "Smash10" } });
			// Importing Smash5 marks it found; Import with an empty string in finally clears it
			// for other tests.
			ComboManager.Import("Smash5");
			try
			{
				var events = scene.Add<UIProgressSmashEvents>("SmashEvents", false);
				var list = Child(events.gameObject, "List");
				var found = Child(list, "Found");
				var empty = Child(list, "Empty");
				Add<Text>(found, "Text");
				Add<Text>(empty, "Text");
				Scene.Set(events, "m_foundEvent", found);
				Scene.Set(events, "m_emptyEvent", empty);
				Scene.Set(events, "m_heading", Add<Text>(events.gameObject, "Heading"));
				events.gameObject.SetActive(true);

				// One found and one empty clone are made for the two combos, giving 1/2 and a
				// ratio of 0.5.
				Assert.Equal(new[] { "Found(Clone)", "Empty(Clone)" }, ActiveChildren(list.transform).Select(g => g.name));
				Assert.Equal("Smash Events 1/2", Scene.Get<Text>(events, "m_heading").text);
				Assert.Equal(0.5f, events.m_completionRatio);
			}
			finally
			{
				ComboManager.Import("");
			}
		}
	}

	[Fact]
	public void D21_MenuPropsGrowStayAndCycle()
	{
		using (var scene = new Scene())
		{
			var props = scene.Add<UIRandomise3DObjects>("Props", false);
			var objects = Child(props.gameObject, "Objects");
			// Both props start at scale 2, which is the size they are expected to grow back to.
			Child(objects, "Barrel").transform.localScale = Vector3.one * 2;
			Child(objects, "Cone").transform.localScale = Vector3.one * 2;
			var slots = Child(props.gameObject, "Slots");
			Transform slotA = Child(slots, "A").transform, slotB = Child(slots, "B").transform;
			Scene.Set(props, "m_scaleTime", 0.5f);
			Scene.Set(props, "m_stickAroundTime", new MinMax { Min = 1, Max = 1 });
			Scene.Set(props, "m_objectsHolder", objects.transform);
			Scene.Set(props, "m_transformsHolder", slots.transform);
			// On activation each slot takes one prop, the objects holder is emptied and each prop
			// starts at scale 1.
			props.gameObject.SetActive(true);

			Assert.Empty(ActiveChildren(objects.transform));
			GameObject first = Assert.Single(ActiveChildren(slotA)).gameObject;
			Assert.Single(ActiveChildren(slotB));
			Assert.Equal(Vector3.one, first.transform.localScale);
			// After one second, the 0.5-second grow has brought the first prop to nearly its full
			// scale of 2.
			Scene.Frames(10, 0.1f);
			Assert.InRange(first.transform.localScale.x, 1.7f, 2f);

			// With the stay time fixed at 1 second, another 1.5 seconds sees the first prop
			// destroyed and a new one filling slot A.
			Scene.Frames(15, 0.1f);
			Assert.True(first == null);
			Assert.Single(ActiveChildren(slotA));
		}
	}

	[Fact]
	public void D22_RarityChanceText()
	{
		using (var scene = new Scene())
		{
			var localiser = scene.Add<UIRarityLocaliser>("Chance", false);
			var text = localiser.gameObject.AddComponent<Text>();
			Scene.Set(localiser, "m_amount", 30);
			// Rarity is a non-public nested enum, so its value 2 is built by reflection; the text
			// joins the amount, a percent sign and the rarity name, expected as Rare.
			Scene.Set(localiser, "m_rarity", Enum.ToObject(typeof(UIRarityLocaliser).GetNestedType("Rarity", System.Reflection.BindingFlags.NonPublic), 2));
			localiser.gameObject.SetActive(true);
			Assert.Equal("30% Rare", text.text);
		}
	}
}
