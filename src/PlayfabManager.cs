/*
 * Connects the game client to PlayFab and keeps the player's session state in memory. On Start it
 * logs in with a custom ID kept on the device. It then sends separate requests for a Photon auth
 * token, combined account info, the catalog and title data, and raises the connected events only
 * once all four have answered. Other systems read the cached currencies, XP, inventory,
 * statistics, car and perk history, VIP expiry, daily gems and head-start prices through getters.
 * Cloud Script calls carry the caller's callback as the request's CustomData, and their handlers
 * write the server-returned balances back and notify per-currency listeners. Google Play receipts
 * that fail validation are kept in PlayerPrefs and can be retried one after another.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine.Purchasing;
using System.Linq;
using Facebook.Unity;
using System;

public class PlayfabManager : MonoBehaviour
{
	/// <summary>
	/// Parameterless listener type stored per currency ID in m_currencyChangedDelegates. No amount
	/// is passed, so a listener must read the new value back through GetCurrency, Coins, Gems or
	/// XPLevel.
	/// </summary>
	public delegate void UpdateCurrency();

	/// <summary>
	/// Assigned to PlayFabSettings.TitleId in Start, before TryLogin builds its request, which
	/// copies the title ID from those settings.
	/// </summary>
	[SerializeField]
	private string m_titleID;
	/// <summary>
	/// Sent as PhotonApplicationId when FinishedLoggingIn asks PlayFab for a Photon custom
	/// authentication token.
	/// </summary>
	[SerializeField]
    private string m_photonID = "YOUR_PHOTON_APP_ID";
	/// <summary>
	/// Serialized, but overwritten with the Photon custom authentication token when
	/// OnPhotonAuthenticationSuccess runs. AuthToken exposes whichever value is current.
	/// </summary>
	[SerializeField]
	private string m_authToken;
	/// <summary>
	/// Number of minutes compared with the time since title data last arrived. When the app resumes
	/// and more minutes than this have passed, OnApplicationPause fetches title data and news
	/// again.
	/// </summary>
	[SerializeField]
	private float m_titleDataWaitTime;
	/// <summary>
	/// Null until OnCatalogInfo stores the catalog. GetPriceForItem, the reward lookups and
	/// TryPurchaseCurrency iterate or search it, so they need the catalog response to have arrived
	/// first.
	/// </summary>
	private List<CatalogItem> m_catalogItems;
    /// <summary>
    /// Player level. It is loaded from the "XPLevel" player statistic, raised locally by AddXP, and
    /// returned by GetCurrency("XP") in place of a currency balance.
    /// </summary>
    private int m_XPLevel = 0;

    /// <summary>
    /// Set when read-only data holds a "HasVTD" key, or when a Google or Apple receipt validates.
    /// It is not reset here when new account data arrives.
    /// </summary>
    private bool m_hasVTD = false;

	/// <summary>
	/// Each of these four flags is set by one startup response: account info, Photon token, title
	/// data and catalog. CheckGotAllData marks the manager connected only when all four are true.
	/// </summary>
	private bool m_userAccountReceived;
	private bool m_photonReceived;
	private bool m_titleDataReceived;
	private bool m_catalogReceived;

	/// <summary>
	/// Holds the JSON parsed from the "JoinPriority" and "MigratePriority" title data values. Both
	/// fields stay null until OnTitleData runs, and the getters below return them as they are.
	/// </summary>
	private struct RoomPriority
	{
		public JSONObject join;
		public JSONObject migrate;
	};
	private RoomPriority m_roomPriority = new RoomPriority();

	/// <summary>
	/// Unlock rule for one catalog chest item, built from CustomData shaped "Category,Amount".
	/// HasCategoryRequirement treats the item as unlocked once at least m_requiredAmount cars of
	/// m_requiredClass have been bought.
	/// </summary>
	private class ShopCategoryUnlockData
	{
		public CarMakeAndModel.ShopCategory m_requiredClass;
		public int m_requiredAmount;
	};
	/// <summary>
	/// Keyed by catalog ItemId and rebuilt by every OnCatalogInfo. The lookups below use
	/// UIGetPrice.ItemID.ToString(), so an enum member name has to equal the catalog ItemId for its
	/// rule to be found.
	/// </summary>
	private Dictionary<string, ShopCategoryUnlockData> m_categoryUnlockData = new Dictionary<string, ShopCategoryUnlockData>();

	/// <summary>
	/// Filled from the "UseTCP" title data value on each title data response; false until then.
	/// </summary>
	private bool m_useTCP;
	

	/// <summary>
	/// Null before login. The PlayFabID property then falls back to the custom ID stored under the
	/// PlayerPrefs key "ID".
	/// </summary>
	private string m_playFabID;
	private bool m_isAdmin;
	/// <summary>
	/// Set by CheckGotAllData. Once it is true, later calls return early, so the connected events
	/// are raised a single time.
	/// </summary>
	private bool m_connected = false;
	private bool m_haveTicker = false;
	private string m_tickerBody = string.Empty;
	private string m_nickname = string.Empty;
    /// <summary>
    /// Bit flags read from the read-only "Flair" value. Bit 0 is set or cleared locally to match
    /// IsVip when UpdateVipExpiryDateFromReceipt pushes a newer receipt expiry.
    /// </summary>
    private int m_flairBits;
	
	/// <summary>
	/// Becomes true on the first combined-info response. UpdateVipExpiryDateFromReceipt waits for
	/// it before pushing a receipt expiry, so the comparison is made against the server's stored
	/// value.
	/// </summary>
	private bool m_gotUserReadonlyData = false;

	public string AuthToken
	{
		get { return m_authToken; }
	}

    public bool HasVTD
    {
        get { return m_hasVTD; }
    }

	public bool UseTCP
	{
		get { return m_useTCP; }
	}

	public string PlayFabID
	{
		// Before login finishes this returns the locally generated custom ID, not a PlayFab
		// account ID, so the two kinds of ID can both appear here.
		get { return m_playFabID == null ? PlayerPrefs.GetString("ID") : m_playFabID; }
	}

	public bool IsAdmin
	{
		get { return m_isAdmin; }
	}

	public bool Connected
	{
		get { return m_connected; }
	}

	public bool HaveTicker
	{
		get { return m_haveTicker; }
	}

	public string TickerBody
	{
		get { return m_tickerBody; }
	}

	public string Nickname
	{
		get { return m_nickname; }
	}

	public int FlairBits
	{
		get { return m_flairBits; }
	}

	public bool GotUserReadonlyData
	{
		get { return m_gotUserReadonlyData; }
	}

	/// <summary>
	/// Returns null until title data has arrived, because m_roomPriority.join is filled only in
	/// OnTitleData.
	/// </summary>
	public JSONObject GetJoinPriority()
	{
		return m_roomPriority.join;
	}

	public JSONObject GetMigratePriority()
	{
		return m_roomPriority.migrate;
	}

	/// <summary>
	/// Level at which IsAtRateMeLevel turns true. It defaults to 2 and is replaced by the
	/// "RateMeLevel" title data value.
	/// </summary>
	private int m_rateMeLevel = 2;
	public bool IsAtRateMeLevel
	{
		get { return m_XPLevel >= m_rateMeLevel; }
	}

	/// <summary>
	/// Levels at which the starter pack is offered, parsed from the "StarterPackLevels" title data
	/// JSON array. ShouldShowStarterPack reads it without a null check, so it needs title data
	/// first.
	/// </summary>
	private int[] m_starterPackLevels;
	public bool ShouldShowStarterPack
	{
		get
		{
			// "StarterPackSeen" holds the level stored as last seen, with 0 when absent. If the
			// player is still at that level the result is false. Otherwise the loop takes the
			// first entry above it in array order and shows the pack once the current level
			// reaches that entry. Example with levels [3,6,10] and seen 3: at level 7 the first
			// entry above 3 is 6 and 7 >= 6 gives true; at level 5 it gives false.
			int lastSeenLevel = PlayerPrefs.GetInt("StarterPackSeen", 0);
			if (lastSeenLevel != m_XPLevel)
			{
				for (int i = 0; i < m_starterPackLevels.Length; i++)
				{
					if (lastSeenLevel < m_starterPackLevels[i])
						return m_XPLevel >= m_starterPackLevels[i];
				}
			}
			return false;
		}
	}

	void Start()
    {
        // Random.Range with int bounds excludes the upper bound, so this picks 0, 1 or 2. The
        // value lasts until a read-only "Team" value or a finished tutorial replaces it.
        m_team = UnityEngine.Random.Range(0, 3);

        // The title ID must be set before TryLogin, which copies PlayFabSettings.TitleId into the
        // login request.
        PlayFabSettings.TitleId = m_titleID;
        // A GUID is generated only on the first run and kept in PlayerPrefs. Later launches send
        // the same custom ID, and login with CreateAccount reuses the account created the first
        // time.
        if (!PlayerPrefs.HasKey("ID"))
        {
            PlayerPrefs.SetString("ID", Guid.NewGuid().ToString());
        }
        TryLogin();
	}

    /// <summary>
    /// Registered as the messaging ready callback after a successful login. When status is true it
    /// asks for a push token, which arrives later through OnGCMRegistration.
    /// </summary>
    private void OnGCMReady(bool status){
		if(status == false)
		{
			Debug.Log("Status is false!");
			return;
		}
        PlayFabGoogleCloudMessaging.GetToken();
    }
    /// <summary>
    /// Receives the push token requested in OnGCMReady and registers it with PlayFab for Android
    /// push notifications. No confirmation push is requested, and the error text is not used.
    /// </summary>
    private void OnGCMRegistration(string token, string error){
        // Check that we actually got a registration token
		if(!string.IsNullOrEmpty(token))
		{
			Debug.Log("GCM Init Success");

			AndroidDevicePushNotificationRegistrationRequest request = new AndroidDevicePushNotificationRegistrationRequest()
			{
				DeviceToken = token,
				SendPushNotificationConfirmation = false,
				ConfirmationMessage = "Thanks for playing!",
			};
			PlayFabClientAPI.AndroidDevicePushNotificationRegistration(request, (result) => { Debug.Log("Success!"); }, this.OnPlayFabError);
		}
		else
		{
			// We didn't get a registration token - this can happen if the user does not have any associated Google accounts
			Debug.Log("Push Token was null or empty: ");
		}
    }
    /// <summary>
    /// Shared error handler for the push registration request; it only logs a fixed message and
    /// does not read the error.
    /// </summary>
    public void OnPlayFabError(PlayFabError error)
    {
        Debug.Log("An error happened!");
    }

    /// <summary>
    /// These four lists run in parallel: index i in each describes the same failed receipt.
    /// WriteFailedReceipts saves them to PlayerPrefs under keys ending in that index, and
    /// LoadFailedReceipts reads them back.
    /// </summary>
    List<string> m_failedReceipts = new List<string>();
    List<string> m_failedCurrencies = new List<string>();
    List<int> m_failedPrices = new List<int>();
    List<int> m_failedGems = new List<int>();
    /// <summary>
    /// The compound assignment reads the key first, so ID must already be in m_currencies or a
    /// KeyNotFoundException is thrown. Negative amounts subtract. Listeners run after the change
    /// and see the new value. The change is local only.
    /// </summary>
    public void AddCurrency(string ID, int amount)
    {
        m_currencies[ID] += amount;
        if (m_currencyChangedDelegates.ContainsKey(ID))
            m_currencyChangedDelegates[ID]();
    }
    /// <summary>
    /// Number of level-ups that AddXP has counted but the consumer of NeedLevelUp has not yet
    /// acknowledged.
    /// </summary>
    public int LevelUpPending
    {
        get { return m_needLevelUp; }
    }
    /// <summary>
    /// The setter ignores the assigned value. Each assignment consumes one pending level-up, moves
    /// the previous level up by one and zeroes the previous points and progress, so the level-up
    /// display can advance one level per step. Example: AddXP crosses two levels, so m_needLevelUp
    /// is 2, and two assignments bring it back to 0.
    /// </summary>
    public bool NeedLevelUp
    {
        get
        {
            return m_needLevelUp > 0;
        }
        set
        {
            --m_needLevelUp;
            ++m_previousXPLevel;
            m_previousXPPoints = 0.0f;
            m_previousXPProgress = 0.0f;
        }
    }

    public float XPCurrentPoints
    {
        get { return m_xpPoints; }
    }

    public int XPPreviousLevel
    {
        get { return m_previousXPLevel; }
    }

    public float XPPreviousProgress
    {
        get { return m_previousXPProgress; }
    }

    public float XPPreviousPoints
    {
        get { return m_previousXPPoints; }
    }

    private int m_needLevelUp = 0;
    private int m_previousXPLevel = 0;
    private float m_previousXPProgress = 0.0f;
    private float m_previousXPPoints = 0.0f;

    /// <summary>
    /// Level 0 needs the starter amount; any other level needs level times the per-level amount.
    /// With the default values, level 0 needs 50 and level 3 needs 600. Title data replaces both
    /// values.
    /// </summary>
    public int XPPointsForLevel(int xpLevel)
    {
        if (xpLevel == 0)
            return m_requiredXPStarter;

        return xpLevel * m_requiredXPperLevel;
    }

    /// <summary>
    /// The previous points, level and progress are saved before the change so the difference can be
    /// shown. The loop carries extra points into the next level. Example at level 1 (needs 200)
    /// with 150 points and 300 added: 450 becomes 250 at level 2 (needs 400), and the loop stops
    /// with one pending level-up. The loop ends only if both XP thresholds are positive. Nothing is
    /// sent to the server.
    /// </summary>
    public void AddXP(int amount)
    {
        m_previousXPPoints = m_xpPoints;
        m_previousXPLevel = XPLevel;
        m_previousXPProgress = XPProgress;
        m_xpPoints += amount;
        
        while (m_xpPoints >= XPPointsForLevel(XPLevel))
        {
            ++m_needLevelUp;
            m_xpPoints -= XPPointsForLevel(XPLevel);
            m_XPLevel = m_XPLevel + 1;
        }

        if (m_currencyChangedDelegates.ContainsKey("XP"))
            m_currencyChangedDelegates["XP"]();
    }

    private int m_requiredXPStarter = 50;
    private int m_requiredXPperLevel = 200;

    /// <summary>
    /// Unlike AddCurrency, this creates the entry when ID is missing, so it also works for a
    /// currency the account did not have.
    /// </summary>
    public void SetCurrency(string ID, int amount)
    {
        m_currencies[ID] = amount;

        if (m_currencyChangedDelegates.ContainsKey(ID))
            m_currencyChangedDelegates[ID]();
    }

    /// <summary>
    /// Returns the first entry of the item's price dictionary together with its currency. Chest car
    /// items ("CHESTCAR" prefix) cost 40% for VIP players, truncated by the uint cast: 250 becomes
    /// 100 and 99 becomes 39. Items with no prices are skipped. Without a match it returns false
    /// with an empty currency and 0.
    /// </summary>
    public bool GetPriceForItem(string ID, out string currency, out uint amount)
    {
        currency = string.Empty;
        amount = 0;
        foreach (CatalogItem currentItem in m_catalogItems)
        {
            if (currentItem.ItemId == ID && currentItem.VirtualCurrencyPrices != null)
            {
                foreach (var it in currentItem.VirtualCurrencyPrices)
                {
                    amount = it.Value;
                    currency = it.Key;
                    if (ID.StartsWith("CHESTCAR") && Bootstrap.Instance.PlayfabManager.IsVip)
                        amount = (uint)(amount * .4);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Stops searching at the first matching item that has no bundled currencies and returns 0. A
    /// missing currency in a matching bundle also gives 0.
    /// </summary>
    public uint GetCurrencyRewardOfTypeForItem(string ID, string currency)
    {
        foreach (CatalogItem currentItem in m_catalogItems)
        {
            if (currentItem.ItemId == ID)
            {
                if (currentItem.Bundle == null || currentItem.Bundle.BundledVirtualCurrencies == null) break;
                uint amt = 0;
                if (currentItem.Bundle.BundledVirtualCurrencies.TryGetValue(currency, out amt))
                    return amt;
            }
        }
        return 0;
    }

    /// <summary>
    /// Copies the first matching bundle's currencies into two parallel arrays. A Dictionary
    /// enumerates Keys and Values in the same order, so currency[i] pairs with amount[i]. The
    /// return value is the pair count; with no match it is 0 and both arrays are null.
    /// </summary>
    public int GetCurrencyRewardForItem(string ID, out string[] currency, out uint[] amount)
    {
        currency = null;
        amount = null;
        foreach (CatalogItem currentItem in m_catalogItems)
        {
            if (currentItem.ItemId == ID && currentItem.Bundle != null && currentItem.Bundle.BundledVirtualCurrencies != null)
            {
                int count = currentItem.Bundle.BundledVirtualCurrencies.Count;
                currency = new string[count];
                currentItem.Bundle.BundledVirtualCurrencies.Keys.CopyTo(currency, 0);
                amount = new uint[count];
                currentItem.Bundle.BundledVirtualCurrencies.Values.CopyTo(amount, 0);
                return count;
            }
        }
        return 0;
    }
    private int m_team;
    /// <summary>
    /// Set when the inventory holds a "CAR" item, or when FinishTutorial succeeds.
    /// </summary>
    private bool m_doneTutorial = false;

    public int Team
    {
        get { return m_team; }
    }

    public bool DoneTutorial
    {
        get { return m_doneTutorial; }
    }

    /// <summary>
    /// One multicast delegate per currency ID, plus "XP" for level changes. Many handlers can share
    /// an ID, and a handler registered twice is called twice.
    /// </summary>
    private Dictionary<string, UpdateCurrency> m_currencyChangedDelegates = new Dictionary<string, UpdateCurrency>();
    /// <summary>
    /// An entry with a null delegate is created first so that the += below has a key to combine
    /// into.
    /// </summary>
    public void RegisterCurrencyChanged(string ID, UpdateCurrency del)
    {
        if (!m_currencyChangedDelegates.ContainsKey(ID))
            m_currencyChangedDelegates.Add(ID, null);

        m_currencyChangedDelegates[ID] += del;
    }

    /// <summary>
    /// When the last handler leaves, the entry is removed, so ContainsKey elsewhere means at least
    /// one listener is registered.
    /// </summary>
    public void UnregisterCurrencyChanged(string ID, UpdateCurrency del)
    {
        if (!m_currencyChangedDelegates.ContainsKey(ID))
            return;

        m_currencyChangedDelegates[ID] -= del;
        if (m_currencyChangedDelegates[ID] == null)
            m_currencyChangedDelegates.Remove(ID);
    }

	//-------------------------------------------------
	// login
	public PlayFabErrorCode m_connectError = PlayFabErrorCode.Unknown;

    /// <summary>
    /// Compared with the "MinimumVersion" title data value by IsVersionDeprecated; a lower build
    /// number counts as deprecated.
    /// </summary>
    [SerializeField]
    public int m_gameVersion = 1;
    private int m_minimumVersion;
	private bool m_maintenance = false;

    /// <summary>
    /// Latest news that the device has not marked as read. It is filled by OnTitleNews and consumed
    /// from the front by ReadNews.
    /// </summary>
    public List<NewsItem> m_unreadNews = new List<NewsItem>();

    /// <summary>
    /// Shared by both login paths. It stores the account ID, then starts the Photon token request
    /// and the combined-info request without waiting between them. The login result's CustomData is
    /// passed on to OnUserAccountInfo, which is how the Facebook switch path sends its callback
    /// there. Failed receipts are then reloaded from PlayerPrefs.
    /// </summary>
    void FinishedLoggingIn(LoginResult result)
    {
        m_playFabID = result.PlayFabId;

		PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest() {PhotonApplicationId = m_photonID},
			OnPhotonAuthenticationSuccess, OnPhotonAuthenticationError);

        RequestUserData(result.CustomData);

        LoadFailedReceipts();
    }
    
    /// <summary>
    /// Asks for account info, user data, read-only data, inventory, virtual currency and statistics
    /// in one call. customData comes back as the result's CustomData in OnUserAccountInfo and is
    /// used there only when a relink login is running.
    /// </summary>
    public void RequestUserData(object customData = null)
    {
        GetPlayerCombinedInfoRequest request = new GetPlayerCombinedInfoRequest();
        request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        request.InfoRequestParameters.GetUserAccountInfo = true;
        request.InfoRequestParameters.GetUserData = true;
        request.InfoRequestParameters.GetUserReadOnlyData = true;
        request.InfoRequestParameters.GetUserInventory = true;
        request.InfoRequestParameters.GetUserVirtualCurrency = true;
        request.InfoRequestParameters.GetPlayerStatistics = true;
		PlayFabClientAPI.GetPlayerCombinedInfo(request, OnUserAccountInfo, OnUserAccountInfoError, customData);
    }

    /// <summary>
    /// The car's inventory instance ID travels as CustomData, so InventoryForStats can pick that
    /// car out of the whole inventory.
    /// </summary>
    public void GetStatsForCar(string ID)
    {
        GetUserInventoryRequest request = new GetUserInventoryRequest();
        PlayFabClientAPI.GetUserInventory(request, InventoryForStats, InventoryForStatsError, ID);
    }

    /// <summary>
    /// For the "CAR" instance whose ID matches the requested one, it passes the instance's "Stats"
    /// value, or an empty string when there is none, to the inventory manager.
    /// </summary>
    public void InventoryForStats(GetUserInventoryResult result)
    {
        foreach (ItemInstance item in result.Inventory)
        {
            if (item.ItemId == "CAR" && item.ItemInstanceId == (string)result.CustomData)
            {
                string stats = string.Empty;
                if (item.CustomData.ContainsKey("Stats"))
                    stats = item.CustomData["Stats"];

                Bootstrap.Instance.InventoryManager.UpdateStatsForCar((string)result.CustomData, stats);
            }
        }
    }

    public void InventoryForStatsError(PlayFabError error)
    {
        // lol just ignore the errors
    }

    /// <summary>
    /// The local inventory is reset before the request, so data from any earlier account does not
    /// mix with the new response. CreateAccount lets the first launch with a new custom ID create
    /// its account.
    /// </summary>
    public void TryLogin()
    {
		Bootstrap.Instance.InventoryManager.Reset();

		LoginWithCustomIDRequest request = new LoginWithCustomIDRequest() { TitleId = PlayFabSettings.TitleId, CreateAccount = true, CustomId = PlayerPrefs.GetString("ID") };

		PlayFabClientAPI.LoginWithCustomID(request, (result) =>
		{
            // Runs only after a successful login: push callbacks are registered, PLAYFAB_CONNECTED
            // is raised (this means logged in, not fully loaded), and then the Photon, account,
            // catalog, title data and news requests are all sent.
            PlayFabGoogleCloudMessaging._RegistrationReadyCallback += OnGCMReady;
            PlayFabGoogleCloudMessaging._RegistrationCallback += OnGCMRegistration;
            PlayFabAndroidPlugin.Init("YOUR_GCM_SENDER_ID");
            GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_CONNECTED);

            FinishedLoggingIn(result);
            GetCatalogItemsRequest catalogItemsRequest = new GetCatalogItemsRequest();
            PlayFabClientAPI.GetCatalogItems(catalogItemsRequest, OnCatalogInfo, OnCatalogError);
            RequestTitleData();
            RequestTitleNews();
        }, (error) =>
		{
            Debug.Log("Error logging in player with custom ID: " + error.ErrorMessage);
			// The error code is kept in m_connectError before PLAYFAB_FAILED is raised, so
			// listeners can read it.
			m_connectError = error.Error;
            GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_FAILED);
        });
	}
	//-------------------------------------------------

    public bool IsVersionDeprecated { get { return m_gameVersion < m_minimumVersion; } }

	/// <summary>
	/// Filled from the "Maintenance" title data value on each title data response.
	/// </summary>
	public bool IsMaintenanceActive { get { return m_maintenance; } }

	/// <summary>
	/// Reached after a Facebook link finds the login already owned by another account. The other
	/// account's level and progress are placed in UIXPField's override fields for display. JSON
	/// numbers arrive as ulong, hence the double casts. The callback gets (true, false) once the
	/// script answers, even when it reports no success, and (false, false) when the script itself
	/// errors.
	/// </summary>
	void OnGetXPForAccount(ExecuteCloudScriptResult result)
	{
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            ((Action<bool, bool>)result.CustomData)(false, false);
        }
        else
        {
            JsonObject jsonResult = (JsonObject)result.FunctionResult;
			object success = null;
            object xpLevel = null;
            object currentXP = null;
			jsonResult.TryGetValue("success", out success);
			if ((bool)success)
			{
                jsonResult.TryGetValue("XPLevel", out xpLevel);
                jsonResult.TryGetValue("XPCurrent", out currentXP);
                UIXPField.m_overrideLevel = (int)(ulong)xpLevel;
                UIXPField.m_overrideProgress = XPProgressFor(UIXPField.m_overrideLevel, (int)(ulong)currentXP);

                Debug.Log("XP for ID: " + xpLevel.ToString() + ", XPP for ID: " + currentXP.ToString());
            }

            ((Action<bool, bool>)result.CustomData)(true, false);
        }
	}
    /// <summary>
    /// Starts at DateTime.MinValue, so a resume that happens before any title data has arrived
    /// always passes the wait check in OnApplicationPause.
    /// </summary>
    private DateTime m_lastReceivedTitleData = DateTime.MinValue;

    /// <summary>
    /// Parsed from the "TrashValues" title data value. GetTrashXP clamps out-of-range indices to
    /// the ends: for [5,10,20], index -1 gives 5 and index 7 gives 20.
    /// </summary>
    private int[] m_trashXPList;
    public int GetTrashXP(int index)
    {
        if (index < 0)
            return m_trashXPList[0];
        if (index >= m_trashXPList.Length)
            return m_trashXPList[m_trashXPList.Length - 1];

        return m_trashXPList[index];
    }

	/// <summary>
	/// Requests every title data key. OnTitleData then reads many required keys from the result.
	/// </summary>
	public void RequestTitleData()
	{
		GetTitleDataRequest request = new GetTitleDataRequest();
		PlayFabClientAPI.GetTitleData(request, OnTitleData, OnTitleDataError);
	}

    /// <summary>
    /// Only the newest news item is requested.
    /// </summary>
    private void RequestTitleNews()
    {
        var request = new GetTitleNewsRequest();
        request.Count = 1;
        PlayFabClientAPI.GetTitleNews(request, this.OnTitleNews, this.OnTitleNewsFailed);
    }

    /// <summary>
    /// Replaces the catalog and rebuilds the chest unlock rules from it. Only items whose IDs start
    /// with "CHESTCAR", end with "V3" and have CustomData get a rule. The first part of the data
    /// must name a ShopCategory member exactly (Enum.Parse is case-sensitive here and throws
    /// otherwise), and the second part must be an integer: "&lt;category&gt;,3" gives a requirement
    /// of 3.
    /// </summary>
    private void OnCatalogInfo(GetCatalogItemsResult result)
    {
        m_catalogItems = result.Catalog;
        m_categoryUnlockData.Clear();
        for (int i = 0; i < m_catalogItems.Count; i++)
        {
            if (m_catalogItems[i].ItemId.StartsWith("CHESTCAR") && m_catalogItems[i].ItemId.EndsWith("V3") && !string.IsNullOrEmpty(m_catalogItems[i].CustomData))
            {
                string[] unlockValues = m_catalogItems[i].CustomData.Split(',');
                ShopCategoryUnlockData data = new ShopCategoryUnlockData();
                data.m_requiredClass = (CarMakeAndModel.ShopCategory)Enum.Parse(typeof(CarMakeAndModel.ShopCategory), unlockValues[0]);
                data.m_requiredAmount = int.Parse(unlockValues[1]);
                m_categoryUnlockData.Add(m_catalogItems[i].ItemId, data);
            }
        }

        // The flag is set after the rules are built, so a successful CheckGotAllData means the
        // unlock data is ready.
        m_catalogReceived = true;
        CheckGotAllData();
    }

    private void OnCatalogError(PlayFabError error)
    {
        Debug.Log("Playfab --> Catalog error: " + error.ErrorMessage);
        GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_FAILED);
    }

    /// <summary>
    /// Keys read straight through the indexer are required: a missing one throws
    /// KeyNotFoundException, and the rest of the update is skipped. The interstitial settings are
    /// checked with ContainsKey and can be left out.
    /// </summary>
    private void OnTitleData(GetTitleDataResult result)
    {
        m_lastReceivedTitleData = DateTime.Now;
        // The value is a bracketed list: the first and last characters are dropped and the rest is
        // split on commas. "[5,10,20]" becomes {5, 10, 20}.
        string[] trashXP = result.Data["TrashValues"].Substring(1, result.Data["TrashValues"].Length - 2).Split(',');
        m_trashXPList = new int[trashXP.Length];
        for (int i = 0; i < trashXP.Length; i++)
        {
            m_trashXPList[i] = int.Parse(trashXP[i]);
        }

        Bootstrap.Instance.InventoryManager.StartingSlots = int.Parse(result.Data["StartingSlots"]);
        m_minimumVersion = int.Parse(result.Data["MinimumVersion"]);
		m_maintenance = Boolean.Parse(result.Data["Maintenance"]);

        Bootstrap.Instance.InventoryManager.SetSlotPrices(int.Parse(result.Data["SlotBuyPriceMultiplier"]), int.Parse(result.Data["SlotBuyPriceAdd"]), int.Parse(result.Data["MaxSlots"]));

        // HaveTicker turns true on the first title data response even when the "Ticker" value is
        // empty.
        m_haveTicker = true;
		m_tickerBody = result.Data["Ticker"];

        m_useTCP = Boolean.Parse(result.Data["UseTCP"]);

        m_coinsForShare = int.Parse(result.Data["CoinsForShare"]);
        Bootstrap.Instance.AdManager.ShopAdCoins = int.Parse(result.Data["ShopAdCoins"]);
        Bootstrap.Instance.AdManager.SetMaxPerDay("Shop", int.Parse(result.Data["ShopAdMaxWatchPerDay"]));

        if (result.Data.ContainsKey("MinLevelInterstitials"))
            Bootstrap.Instance.AdManager.MinLevelInterstitials = int.Parse(result.Data["MinLevelInterstitials"]);

        // Parsed with invariant number formatting, so a value such as "1.5" reads the same on
        // devices whose locale uses a comma for decimals.
        if (result.Data.ContainsKey("TimeBetweenInterstitials"))
            Bootstrap.Instance.AdManager.TimeBetweenInterstitials = float.Parse(result.Data["TimeBetweenInterstitials"], System.Globalization.NumberFormatInfo.InvariantInfo);

        if (result.Data.ContainsKey("GamesBetweenInterstitial"))
            Bootstrap.Instance.AdManager.GamesBetweenInterstitial = int.Parse(result.Data["GamesBetweenInterstitial"]);

        Constant.Import(result.Data["GameData"]);

        object startGameData;
        
        // "StartGamePurchaseMainMenu" is a JSON array of objects with "Type", an optional "Cost"
        // and an optional "Placement". Cost arrives as ulong. Types other than Tokens, Weapon and
        // Shield are dropped. Because Add is used, a type listed twice throws. The dictionary is
        // cleared only when the value parses as JSON.
        if (PlayFabSimpleJson.TryDeserializeObject(result.Data["StartGamePurchaseMainMenu"], out startGameData))
        {
            m_purchaseInfoMainMenu.Clear();
            JsonArray jsonData = startGameData as JsonArray;
            if (jsonData == null)
            {
                Debug.Log("WTF");
            }
            else
            {
                foreach (var item in jsonData)
                {
                    var infoObject = item as JsonObject;
                    var purchaseInfo = new PurchaseInfoMainMenu();
                    if (infoObject.ContainsKey("Cost"))
                    {
                        purchaseInfo.m_cost = (int)(ulong)infoObject["Cost"];
                    }
                    if (infoObject.ContainsKey("Placement"))
                    {
                        purchaseInfo.m_placement = infoObject["Placement"] as string;
                    }

                    switch (infoObject["Type"] as string)
                    {
                        case "Tokens":
                            m_purchaseInfoMainMenu.Add(HeadStartRewards.Tokens, purchaseInfo);
                            break;
                        case "Weapon":
                            m_purchaseInfoMainMenu.Add(HeadStartRewards.Weapon, purchaseInfo);
                            break;
                        case "Shield":
                            m_purchaseInfoMainMenu.Add(HeadStartRewards.Shield, purchaseInfo);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        // These thresholds feed XPPointsForLevel. Changing them changes the progress shown for XP
        // that has already been earned.
        m_requiredXPStarter = int.Parse(result.Data["RequiredXPStarter"]);
        m_requiredXPperLevel = int.Parse(result.Data["RequiredXPperLevel"]);

        m_roomPriority.join = new JSONObject(result.Data["JoinPriority"]);
        m_roomPriority.migrate = new JSONObject(result.Data["MigratePriority"]);

        m_rateMeLevel = int.Parse(result.Data["RateMeLevel"]);

        JSONObject buyStarterData = new JSONObject(result.Data["StarterPackLevels"]);
        // Each element of the JSON array is converted to an int, in the order it is listed.
        m_starterPackLevels = buyStarterData.list.ConvertAll(x => { return x.AsInt; }).ToArray();

        // CheckGotAllData runs before TitleDataReceivedCallback, so on the first response the
        // connected events come before that callback.
        m_titleDataReceived = true;
        CheckGotAllData();

        if (TitleDataReceivedCallback != null)
            TitleDataReceivedCallback();
    }
    /// <summary>
    /// Called at the end of every title data response, including the refreshes done on app resume.
    /// </summary>
    public Action TitleDataReceivedCallback;

    private void OnTitleDataError(PlayFabError error)
	{
		Debug.Log("Playfab --> Title data error: " + error.ErrorMessage);
        GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_FAILED);
    }

    /// <summary>
    /// The token is stored before CheckGotAllData runs, so AuthToken is ready once the connected
    /// event fires.
    /// </summary>
    private void OnPhotonAuthenticationSuccess(GetPhotonAuthenticationTokenResult result)
    {
        m_photonReceived = true;
        m_authToken = result.PhotonCustomAuthenticationToken;
        CheckGotAllData();
    }

    private void OnPhotonAuthenticationError(PlayFabError error)
    {
		UnityEngine.Debug.Log("Playfab --> Photon auth error: " + error.ErrorMessage);
        GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_FAILED);
    }

    /// <summary>
    /// Marks the oldest unread item as read under "News_&lt;id&gt;", which OnTitleNews checks, and
    /// removes it. m_unreadNews must not be empty.
    /// </summary>
    public void ReadNews()
    {
        PlayerPrefs.SetInt("News_" + m_unreadNews[0].m_id, 1);
        m_unreadNews.RemoveAt(0);
    }

    /// <summary>
    /// Each news body is parsed as a JSON object with optional "text" and "image" strings. Items
    /// whose body does not parse are skipped, and so are items already marked read.
    /// PLAYFAB_GOT_NEWS is raised even when nothing is unread.
    /// </summary>
    private void OnTitleNews(GetTitleNewsResult result)
    {
        m_unreadNews.Clear();
        foreach (var newsItem in result.News)
        {
            object newsData;
            if(PlayFabSimpleJson.TryDeserializeObject(newsItem.Body, out newsData))
            {
                var dataAsJson = newsData as JsonObject;
                object text;
                object image;
                var item = new NewsItem();
                item.m_title = newsItem.Title;

                if (dataAsJson.TryGetValue("text", out text))
                    item.m_text = (string)text;

                if (dataAsJson.TryGetValue("image", out image))
                    item.m_image = (string)image;

                item.m_id = newsItem.NewsId;

                if (!PlayerPrefs.HasKey("News_" + newsItem.NewsId))
                    m_unreadNews.Add(item);
            }
        }

        GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_GOT_NEWS);
    }

    public class NewsItem
    {
        public string m_text;
        public string m_title;
        public string m_image;
        public string m_id;
    };

    /// <summary>
    /// True from UpdateStatistics until GetStats or GetStatsError runs; IsUpdatingStatistics
    /// exposes it.
    /// </summary>
    private bool m_gettingStats = false;

    /// <summary>
    /// Each ID is a field name looked up in the "Stats" user data JSON by GetMaxStatistic and
    /// GetTotalStatistic.
    /// </summary>
    public class Statistic
    {
        public string ID;
    }

    public static class Statistics
    {
        public static readonly Statistic Score = new Statistic() { ID = "SCR" };
        public static readonly Statistic Time = new Statistic() { ID = "TIM" };
        public static readonly Statistic Deaths = new Statistic() { ID = "DTH" };
        public static readonly Statistic Distance = new Statistic() { ID = "DST" };
        public static readonly Statistic TokensSpent = new Statistic() { ID = "TKS" };
        public static readonly Statistic TokensCollected = new Statistic() { ID = "TKC" };
        public static readonly Statistic Kills = new Statistic() { ID = "KIL" };
        public static readonly Statistic Damage = new Statistic() { ID = "DMG" };
        public static readonly Statistic ObjectsSmashed = new Statistic() { ID = "OBJ" };
        public static readonly Statistic Repairs = new Statistic() { ID = "RPR" };
        public static readonly Statistic BoughtShotgun = new Statistic() { ID = "WSG" };
        public static readonly Statistic BoughtLaser = new Statistic() { ID = "WLS" };
        public static readonly Statistic BoughtPeashooter = new Statistic() { ID = "WPS" };
        public static readonly Statistic BoughtRockets = new Statistic() { ID = "WRT" };
        public static readonly Statistic BoughtRegen1 = new Statistic() { ID = "UR1" };
        public static readonly Statistic BoughtRegen2 = new Statistic() { ID = "UR2" };
        public static readonly Statistic BoughtBoostTime1 = new Statistic() { ID = "US1" };
        public static readonly Statistic BoughtBoostTime2 = new Statistic() { ID = "US2" };
        public static readonly Statistic BoughtArmor1 = new Statistic() { ID = "UA1" };
        public static readonly Statistic BoughtArmor2 = new Statistic() { ID = "UA2" };
        public static readonly Statistic BoughtEagleEye1 = new Statistic() { ID = "UE1" };
        public static readonly Statistic BoughtEagleEye2 = new Statistic() { ID = "UE2" };
        public static readonly Statistic BoughtTimedDamage = new Statistic() { ID = "UTD" };
        public static readonly Statistic BoughtTimedPoints = new Statistic() { ID = "UTP" };
    }

    private JSONObject m_statistics;
    private int m_bestScore;

    /// <summary>
    /// The stats JSON maps each statistic ID to an object whose "m" field holds the maximum and
    /// whose "t" field holds the total. The result is 0 before stats have loaded or when the ID is
    /// absent.
    /// </summary>
    public int GetMaxStatistic(Statistic stat)
    {
        if (m_statistics != null && m_statistics.HasField(stat.ID))
            return m_statistics[stat.ID]["m"].AsInt;
        return 0;
    }

    /// <summary>
    /// Also raises the stored best score. A score equal to the previous best counts as best: with
    /// best 100, scores 100 and 120 return true and 90 returns false.
    /// </summary>
    public bool IsBestScore(int score)
    {
        m_bestScore = Mathf.Max(score, m_bestScore);
        return score == m_bestScore;
    }

    /// <summary>
    /// Raises the stored best to score when score is higher, then returns the best.
    /// </summary>
    public int BestScore(int score)
    {
        m_bestScore = Mathf.Max(score, m_bestScore);
        return m_bestScore;
    }

    public int GetTotalStatistic(Statistic stat)
    {
        if (m_statistics != null && m_statistics.HasField(stat.ID))
            return m_statistics[stat.ID]["t"].AsInt;
        return 0;
    }

    /// <summary>
    /// Fetches user data again to refresh stats, car history and perk history. callback travels as
    /// CustomData and is passed true or false by GetStats or GetStatsError.
    /// </summary>
    public void UpdateStatistics(Action<bool> callback)
    {
        GetUserDataRequest request = new GetUserDataRequest();
        PlayFabClientAPI.GetUserData(request, GetStats, GetStatsError, callback);
        m_gettingStats = true;
    }

    public bool IsUpdatingStatistics
    {
        get { return m_gettingStats; }
    }

    /// <summary>
    /// The date is stored as an int built from the UTC date formatted "yyyyMMdd". Comparing it with
    /// today's value in the same format detects a new day.
    /// </summary>
    private int m_dailyGemsDateTime;
    private int m_dailyGemsCollected;
    private int m_dailyGemsMax;

    public void SetDailyGems(int date, int collected, int max)
    {
        m_dailyGemsDateTime = date;
        m_dailyGemsCollected = collected;
        m_dailyGemsMax = max;
    }

    /// <summary>
    /// When the stored day is not today's UTC date, the count is zeroed in place, which also
    /// changes later calls with allowReset false. With allowReset false the stored count is
    /// returned unchanged.
    /// </summary>
    public int GetDailyGemsCollected(bool allowReset = true)
    {
        if (allowReset)
        {
            if (int.Parse(System.DateTime.UtcNow.Date.ToString("yyyyMMdd")) != m_dailyGemsDateTime)
                m_dailyGemsCollected = 0;
        }

        return m_dailyGemsCollected;
    }

    public int MaxDailyGems
    {
        get
        {
			// Depends on IsVip, so the VIP expiry must be known before the daily gem bits are
			// counted in OnUserAccountInfo.
			return IsVip ? Constant.MaxDailyGemsVIP : Constant.MaxDailyGems;
        }
    }

    public int PhotonMaxGems
    {
        get
        {
            // Returns the max given to SetDailyGems. This is separate from MaxDailyGems, which
            // comes from constants and VIP status.
            return m_dailyGemsMax;
        }
    }

    /// <summary>
    /// The count is capped at MaxDailyGems, but one gem is added to the "GM" balance on every call.
    /// The achievement call repeats each time the count sits at or above the cap.
    /// </summary>
    public void AddDailyGemCollected()
    {
        m_dailyGemsCollected = Mathf.Min(MaxDailyGems, m_dailyGemsCollected + 1);
        AddCurrency("GM", 1);
        if (m_dailyGemsCollected >= MaxDailyGems)
            Achievement.Give(Achievement.CITY_CRUISER);
    }

    private int m_sharingCoinsDateTime;
    private int m_coinsForShare = 150;

    /// <summary>
    /// True when the last reward date is not today's UTC date in "yyyyMMdd" form. An account with
    /// no stored reward date has 0, so it qualifies.
    /// </summary>
    public bool WillGetCoinsForSharing
    {
        get { return int.Parse(System.DateTime.UtcNow.Date.ToString("yyyyMMdd")) != m_sharingCoinsDateTime; }
    }

    /// <summary>
    /// The local date is set as soon as the request is sent, so WillGetCoinsForSharing turns false
    /// before the reply. OnCoinShareSuccess may then replace it with the date the server returns.
    /// </summary>
    public void ShareForCoins(Action<bool> callback)
    {
        Bootstrap.Instance.PlayfabManager.GiveCoinForShareCloudscript(callback);
        m_sharingCoinsDateTime = int.Parse(System.DateTime.UtcNow.Date.ToString("yyyyMMdd"));
    }

    public int HowManyCoinsForShare
    {
        get { return m_coinsForShare; }
    }

    /// <summary>
    /// Called with the callback sent by UpdateStatistics. Stats and car history are replaced; perk
    /// history is appended to. The callback always receives true here, even when no keys were
    /// present.
    /// </summary>
    private void GetStats(GetUserDataResult result)
    {
        m_gettingStats = false;
        if (result.Data.ContainsKey("Stats"))
        {
            m_statistics = new JSONObject(result.Data["Stats"].Value);
        }
        if (result.Data.ContainsKey("Cars"))
        {
            BuildCarHistory(result.Data["Cars"].Value);
        }
        if (result.Data.ContainsKey("Perks"))
        {
            BuildPerkHistory(result.Data["Perks"].Value);
        }

        ((Action<bool>)result.CustomData)(true);
    }

    /// <summary>
    /// Clears the busy flag and reports false through the callback carried as CustomData.
    /// </summary>
    private void GetStatsError(PlayFabError error)
    {
        m_gettingStats = false;
        ((Action<bool>)error.CustomData)(false);
    }

    private void OnTitleNewsFailed(PlayFabError error)
    {
        Debug.Log("Playfab --> Title news error: " + error.ErrorMessage);
    }

	/// <summary>
	/// Car names collected from the "Cars" history. m_carCategoriesPurchased totals the purchase
	/// counts per shop category.
	/// </summary>
	private List<string> m_carHistory = new List<string>();
	private Dictionary<CarMakeAndModel.ShopCategory, int> m_carCategoriesPurchased = new Dictionary<CarMakeAndModel.ShopCategory, int>();

	/// <summary>
	/// Set from the account's Facebook info and by a successful link; read through
	/// IsFacebookLinked.
	/// </summary>
	private bool m_haveFacebook;

    /// <summary>
    /// Expected shape: {"C":[{"name":count,...},...]}. Every name is added to m_carHistory. Counts
    /// are summed per shop category only for names found in the make/model list. Example:
    /// [{"A":2},{"B":1,"A":1}] with A and B in one category gives that category 4, and the history
    /// holds A, B and A.
    /// </summary>
    private void BuildCarHistory(string data)
    {
        m_carCategoriesPurchased.Clear();
        m_carHistory.Clear();
        JSONObject history = new JSONObject(data);
        for (int i = 0; i < history["C"].list.Count; ++i)
        {
            m_carHistory.AddRange(history["C"].list[i].keys);

            for (int j = 0; j < history["C"].list[i].keys.Count; ++j)
            {
                CarMakeAndModel car = Bootstrap.Instance.InventoryManager.m_carMakeModelList.Find(history["C"].list[i].keys[j]);
                if (car != null)
                {
                    CarMakeAndModel.ShopCategory cat = car.m_shopCategory;
                    if (!m_carCategoriesPurchased.ContainsKey(cat))
                        m_carCategoriesPurchased.Add(cat, 0);

                    m_carCategoriesPurchased[cat] += history["C"].list[i][history["C"].list[i].keys[j]].AsInt;
                }
            }
        }

        foreach (var it in m_carCategoriesPurchased)
        {
            Debug.Log("Category " + it.Key + " has " + it.Value);
        }
    }

	/// <summary>
	/// Categories with no recorded purchases return 0.
	/// </summary>
	public int BoughtFromCategory(CarMakeAndModel.ShopCategory category)
	{
		int boughtCount = 0;
		if (!m_carCategoriesPurchased.TryGetValue(category, out boughtCount))
			return 0;
		return boughtCount;
	}

	/// <summary>
	/// Resolves the item's unlock rule and counts purchases in its required category. Items without
	/// a rule return 0.
	/// </summary>
	public int BoughtFromCategory(UIGetPrice.ItemID itemID)
	{
		ShopCategoryUnlockData data;
		if (!m_categoryUnlockData.TryGetValue(itemID.ToString(), out data))
			return 0;
		return BoughtFromCategory(data.m_requiredClass);
	}

	/// <summary>
	/// Items without an unlock rule pass. Otherwise the bought count must reach the required
	/// amount: required 3 with 3 bought passes, with 2 bought it fails.
	/// </summary>
	public bool HasCategoryRequirement(UIGetPrice.ItemID itemID)
	{
		ShopCategoryUnlockData data;
		if (!m_categoryUnlockData.TryGetValue(itemID.ToString(), out data))
			return true;
		return (BoughtFromCategory(data.m_requiredClass) >= data.m_requiredAmount);
	}

	public int RequiredForCategory(UIGetPrice.ItemID itemID)
	{
		ShopCategoryUnlockData data;
		if (!m_categoryUnlockData.TryGetValue(itemID.ToString(), out data))
			return 0;
		return data.m_requiredAmount;
	}

	/// <summary>
	/// Can go negative once more than the required number have been bought: required 3 with 5
	/// bought gives -2.
	/// </summary>
	public int RemainingForCategory(UIGetPrice.ItemID itemID)
	{
		ShopCategoryUnlockData data;
		if (!m_categoryUnlockData.TryGetValue(itemID.ToString(), out data))
			return 0;
		return data.m_requiredAmount - BoughtFromCategory(data.m_requiredClass);
	}

    public bool HasFoundCar(string id)
    {
        return m_carHistory.IndexOf(id) >= 0;
    }
	/// <summary>
	/// The member names matter: OnTitleData matches the "Type" strings against them, and
	/// GetHeadStartString sends them with ToString.
	/// </summary>
	public enum HeadStartRewards
	{
		Tokens,
		Weapon,
		Shield,
	};

	/// <summary>
	/// One main-menu head-start offer. OnTitleData fills m_cost and m_placement from title data.
	/// </summary>
	public class PurchaseInfoMainMenu
	{
		public int m_cost;
		public string m_placement;
		public int m_maxAdsPerDay;
	};

	private Dictionary<HeadStartRewards, PurchaseInfoMainMenu> m_purchaseInfoMainMenu = new Dictionary<HeadStartRewards, PurchaseInfoMainMenu>();

    /// <summary>
    /// Head starts chosen for the next game, mapping each reward to its type string. Each reward
    /// appears at most once, so choosing it again replaces the type.
    /// </summary>
    public Dictionary<HeadStartRewards, string> m_requestedHeadStarts = new Dictionary<HeadStartRewards, string>();

	/// <summary>
	/// The shield stays chosen but its type string is reset to empty; all other choices are
	/// dropped.
	/// </summary>
	public void ClearHeadStartRewardsExceptShield()
	{
        bool hadShield = m_requestedHeadStarts.ContainsKey(HeadStartRewards.Shield);
        m_requestedHeadStarts.Clear();
        if (hadShield)
        {
            m_requestedHeadStarts.Add(HeadStartRewards.Shield, string.Empty);
        }
	}

    public void ClearHeadStartRewards()
    {
        m_requestedHeadStarts.Clear();
    }

	public void AddHeadStartReward(HeadStartRewards reward, string type)
	{
		if(m_requestedHeadStarts.ContainsKey(reward))
		{
			m_requestedHeadStarts[reward] = type;
		}
		else
		{
			m_requestedHeadStarts.Add(reward, type);
		}
	}

	public int PriceForHeadstart(HeadStartRewards reward)
	{
		if(!m_purchaseInfoMainMenu.ContainsKey(reward))
		{
			return 0;
		}
		return m_purchaseInfoMainMenu[reward].m_cost;
	}

	public string PlacementForHeadstart(HeadStartRewards reward)
	{
		if(!m_purchaseInfoMainMenu.ContainsKey(reward))
		{
			return string.Empty;
		}
		return m_purchaseInfoMainMenu[reward].m_placement;
	}

    /// <summary>
    /// Flattens the choices into alternating name and type entries in dictionary enumeration order:
    /// {Weapon:"x", Shield:""} gives ["Weapon","x","Shield",""]. The array length is twice the
    /// number of choices.
    /// </summary>
    public string[] GetHeadStartString()
    {
        string[] thingsToBuy = new string[m_requestedHeadStarts.Count * 2];
        int i = 0;
        foreach (KeyValuePair<HeadStartRewards, string> item in m_requestedHeadStarts)
        {
            thingsToBuy[i * 2] = item.Key.ToString();
            thingsToBuy[i * 2 + 1] = item.Value;
            i++;
        }
        return thingsToBuy;
    }

	/// <summary>
	/// Sums the prices of the chosen rewards and deducts them from the local "CN" balance. Rewards
	/// without a price add 0. HasCurrency is not checked here, and nothing is sent to the server.
	/// </summary>
	public void TakeCostForHeadStart()
	{
		int cost = 0;
		foreach (KeyValuePair<HeadStartRewards, string> item in m_requestedHeadStarts)
		{
			cost += PriceForHeadstart(item.Key);
		}
		SetCurrency("CN", GetCurrency("CN") - cost);
	}
    public bool HeadStartHaveShield
    {
        get
        {
            foreach (KeyValuePair<HeadStartRewards, string> item in m_requestedHeadStarts)
            {
                if (item.Key == HeadStartRewards.Shield)
                    return true;
            }
            return false;
        }
    }
    
    private List<string> m_perkHistory = new List<string>();
    private void BuildPerkHistory(string data)
    {
        JSONObject list = new JSONObject(data);
        for (int i = 0; i < list.list.Count; ++i)
        {
            m_perkHistory.Add(list.list[i].AsString);
        }
    }

    public bool HasFoundPerk(string id)
    {
        return m_perkHistory.IndexOf(id) >= 0;
    }

    /// <summary>
    /// Handles the combined-info response for both startup and relink logins. Order matters: the
    /// VIP expiry is worked out before the daily gem bits are counted, because MaxDailyGems depends
    /// on IsVip. The inventory is rebuilt after ClearSlots. The startup flag is set last, or the
    /// relink callback is called instead.
    /// </summary>
    private void OnUserAccountInfo(GetPlayerCombinedInfoResult result)
	{
		m_gotUserReadonlyData = true;

		// Cleared before the check, so an account without an "Admin" value is not treated as admin
		// because of a previous account.
		m_isAdmin = false;
        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("Admin"))
            m_isAdmin = bool.Parse(result.InfoResultPayload.UserReadOnlyData["Admin"].Value);

        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("Team"))
            m_team = Int32.Parse(result.InfoResultPayload.UserReadOnlyData["Team"].Value);

        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("XPCurrent"))
            m_xpPoints = float.Parse(result.InfoResultPayload.UserReadOnlyData["XPCurrent"].Value);

        // "ShopAdsWatched" is stored as "date,count". The count is applied only when the date is
        // today in UTC "yyyyMMdd" form; an older date leaves the ad manager's count as it is.
        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("ShopAdsWatched"))
        {
            var numbers = result.InfoResultPayload.UserReadOnlyData["ShopAdsWatched"].Value.Split(',');
            int date = int.Parse(numbers[0]);
            if (date == int.Parse(System.DateTime.UtcNow.Date.ToString("yyyyMMdd")))
            {
                Bootstrap.Instance.AdManager.SetAdsWatched("Shop", int.Parse(numbers[1]), numbers[0]);
            }
        }

        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("HasVTD"))
            m_hasVTD = true;
        
        // The expiry is reset to tick 0, then raised to the later of the user data value and the
        // receipt value, so an earlier account's VIP status does not carry over.
        m_vipExpiryDate = new System.DateTime(0);
        UpdateVipExpiryDateFromUserData(result.InfoResultPayload.UserReadOnlyData);
        UpdateVipExpiryDateFromReceipt();

        // "DailyGems" is "date,bits". For today's date, each set bit below MaxDailyGems counts one
        // collected gem: bits 11 (binary 1011) with a cap of 4 or more give 3. For any other day
        // the count stays 0.
        m_dailyGemsCollected = m_dailyGemsDateTime = 0;
        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("DailyGems"))
        {
            var gems = result.InfoResultPayload.UserReadOnlyData["DailyGems"].Value.Split(',');
            m_dailyGemsDateTime = int.Parse(gems[0]);
            if (m_dailyGemsDateTime == int.Parse(System.DateTime.UtcNow.Date.ToString("yyyyMMdd")))
            {
                int collectedBits = int.Parse(gems[1]);
                for (int i = 0; i < MaxDailyGems; ++i)
                {
                    if ((collectedBits & (1 << i)) != 0)
                        ++m_dailyGemsCollected;
                }
            }
        }

        m_sharingCoinsDateTime = 0;
        if(result.InfoResultPayload.UserReadOnlyData.ContainsKey("DailyShareCoin"))
        {
            m_sharingCoinsDateTime = int.Parse(result.InfoResultPayload.UserReadOnlyData["DailyShareCoin"].Value);
        }

        // Reads TitleInfo.DisplayName, the title display name that AttemptSetNickname changes.
        m_nickname = result.InfoResultPayload.AccountInfo.TitleInfo.DisplayName;

        // m_currencies now refers to the response's own currency dictionary, so the "CN" and "GM"
        // entries added below go into that same object. The Coins and Gems getters need those two
        // keys.
        m_currencies = result.InfoResultPayload.UserVirtualCurrency;


        if(!result.InfoResultPayload.UserVirtualCurrency.ContainsKey("CN"))
        {
            m_currencies.Add("CN", 0);
        }
        if(!result.InfoResultPayload.UserVirtualCurrency.ContainsKey("GM"))
        {
            m_currencies.Add("GM", 0);
        }

		m_haveFacebook = result.InfoResultPayload.AccountInfo.FacebookInfo != null;
        m_accountCreated = result.InfoResultPayload.AccountInfo.Created;

        // Slots are cleared so that a second response, such as after a profile switch, rebuilds
        // the inventory instead of adding to it. A "CAR" item also marks the tutorial as done, and
        // a "SLOT" item adds its remaining uses as extra slots.
        Bootstrap.Instance.InventoryManager.ClearSlots();
        foreach (ItemInstance item in result.InfoResultPayload.UserInventory)
        {
            if(item.ItemId == "CAR")
            {
                Bootstrap.Instance.InventoryManager.AddInventoryCar(item);
                m_doneTutorial = true;
            }
            else if(item.ItemId == "SLOT")
            {
                Bootstrap.Instance.InventoryManager.AddExtraSlot(item.RemainingUses.Value);
            }
            else
            {
                Bootstrap.Instance.InventoryManager.AddItem(item.ItemId);
            }
        }

        // The level comes from the "XPLevel" statistic, while the points within it come from
        // read-only "XPCurrent".
        if(result.InfoResultPayload.PlayerStatistics != null)
        {
            foreach (StatisticValue stat in result.InfoResultPayload.PlayerStatistics)
            {
                if(stat.StatisticName == "XPLevel")
                    m_XPLevel = stat.Value;
            }
        }

        if(result.InfoResultPayload.UserReadOnlyData.ContainsKey("SelectedCar"))
        {
            Bootstrap.Instance.InventoryManager.SelectCar(result.InfoResultPayload.UserReadOnlyData["SelectedCar"].Value);
        }

        // The best score is seeded from the stored maximum score, so IsBestScore compares against
        // earlier sessions.
        if(result.InfoResultPayload.UserData.ContainsKey("Stats"))
        {
            m_statistics = new JSONObject(result.InfoResultPayload.UserData["Stats"].Value);
            m_bestScore = GetMaxStatistic(Statistics.Score);
        }
		if(result.InfoResultPayload.UserData.ContainsKey("Cars"))
		{
			BuildCarHistory(result.InfoResultPayload.UserData["Cars"].Value);
		}
        if (result.InfoResultPayload.UserData.ContainsKey("Perks"))
        {
            BuildPerkHistory(result.InfoResultPayload.UserData["Perks"].Value);
        }

        m_currencies = result.InfoResultPayload.UserVirtualCurrency;

		if(result.InfoResultPayload.UserData.ContainsKey("Combo"))
		{
			ComboManager.Import(result.InfoResultPayload.UserData["Combo"].Value);
		}

        // Must run after the stats and currency tables are set, because it fires the "CN"
        // listeners and may pass the XP and score from a disconnected game to the callback.
        CheckDisconnectData(result.InfoResultPayload.UserData);

        if (result.InfoResultPayload.UserReadOnlyData.ContainsKey("Flair"))
            m_flairBits = Int32.Parse(result.InfoResultPayload.UserReadOnlyData["Flair"].Value);

        Debug.Log("PFID: " + m_playFabID);

        // During a relink login the startup flags are left alone. The UI is reset, and the
        // callback sent through RequestUserData's customData receives (false, true).
        if (!m_relinkLogIn)
        {
            m_userAccountReceived = true;
            CheckGotAllData();
        }
        else
        {
            if(result.CustomData != null)
            {
                GlobalEvents.Invoke(GlobalEvents.Events.RESET_UI);
                ((Action<bool, bool>)result.CustomData)(false, true);
            }
        }
    }

    private DateTime m_accountCreated;
    private DateTime m_vipExpiryDate;
    private DateTime m_vipExpiryDateInUserData;
    /// <summary>
    /// Creation time of the account, taken from the combined-info account info.
    /// </summary>
    public DateTime AccountCreated
    {
        get { return m_accountCreated; }
    }
    /// <summary>
    /// True while the expiry is at or after the current UTC time. Tick 0 means no VIP.
    /// </summary>
    public bool IsVip
    {
        get { return m_vipExpiryDate >= System.DateTime.UtcNow; }
    }

    /// <summary>
    /// Parses "VipExpiry" with DateTime.Parse. The local expiry is raised to that value only when
    /// it is later, so a receipt that expires later is kept.
    /// </summary>
    public void UpdateVipExpiryDateFromUserData(Dictionary<string, UserDataRecord> userData)
    {
        m_vipExpiryDateInUserData = new System.DateTime(0);
        if (userData.ContainsKey("VipExpiry"))
        {
            m_vipExpiryDateInUserData = System.DateTime.Parse(userData["VipExpiry"].Value);
        }
        if (m_vipExpiryDateInUserData > m_vipExpiryDate)
        {
            m_vipExpiryDate = m_vipExpiryDateInUserData;
        }
    }

    /// <summary>
    /// Takes the later of the current expiry and the receipt expiry. Once server data is known and
    /// the receipt is newer than the server's copy, the expiry goes to the "vipUpdate" script, and
    /// a success then triggers "checkFlairs". Flair bit 0 is updated right away to match IsVip.
    /// </summary>
    public void UpdateVipExpiryDateFromReceipt()
    {
        var receipt = Bootstrap.Instance.Purchaser.GetExpiryForVipFromReceipts();
        if (receipt > m_vipExpiryDate)
        {
            m_vipExpiryDate = receipt;
        }
        if (m_gotUserReadonlyData && receipt > m_vipExpiryDateInUserData)
        {
            m_vipExpiryDateInUserData = receipt;
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
            {
                FunctionName = "vipUpdate",
                FunctionParameter = new
                {
                    ExpiryDate = receipt.ToString("yyyy-MM-ddTHH:mm:ss")
                }
            }, OnUpdateVipExpirySuccess, OnCloudError);

            if (IsVip)
                m_flairBits |= 1;
            else
                m_flairBits &= ~(1);
        }
    }

    /// <summary>
    /// Runs the "checkFlairs" script without a payload and ignores its result and error.
    /// </summary>
    private void OnUpdateVipExpirySuccess(ExecuteCloudScriptResult result)
    {
        ExecuteCloudScriptRequest f = new ExecuteCloudScriptRequest();
        f.FunctionName = "checkFlairs";
        PlayFabClientAPI.ExecuteCloudScript(f, r => { }, e => { });
    }

    private void OnUpdateVipExpiryFailed(PlayFabError error)
    {
        Debug.Log("Playfab --> Update Vip Expiry: " + error.ErrorMessage);
    }

    private void OnUserAccountInfoError(PlayFabError error)
    {
        Debug.Log("Playfab --> Get account info error: " + error.ErrorMessage);
        GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_FAILED);
    }

    /// <summary>
    /// Called after each of the four startup responses, which can arrive in any order. The last of
    /// the four to arrive raises both events; earlier ones do nothing.
    /// </summary>
    private void CheckGotAllData()
    {
        if (m_connected) return;
        if (m_catalogReceived && m_userAccountReceived && m_photonReceived && m_titleDataReceived)
        {
            m_connected = true;
            GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_PHOTON_AUTHENTICATED);
            GlobalEvents.Invoke(GlobalEvents.Events.PLAYFAB_GOT_READONLY_DATA);
        }
    }

    /// <summary>
    /// A "DC" record holds the XP ("XP") and score ("S") from a game that ended by disconnect. The
    /// record is deleted on the server first, so a later load does not process it again. When a
    /// callback is registered it receives the values at once; otherwise they are kept for
    /// RetriggerDCCheck. Records with zero XP and zero score are ignored.
    /// </summary>
    private void CheckDisconnectData(Dictionary<string, UserDataRecord> data)
    {
        if (data.ContainsKey("DC"))
        {
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
            {
                KeysToRemove = new System.Collections.Generic.List<string>()
				{
					"DC",
				}
            }, x => { }, err => { Debug.Log("Playfab --> Delete disconnect msg error: " + err.ErrorMessage); });

            JSONObject disconnectData = new JSONObject(data["DC"].Value);
            
            if (m_currencyChangedDelegates.ContainsKey("CN") && m_currencyChangedDelegates["CN"] != null)
                m_currencyChangedDelegates["CN"]();

            int xp = disconnectData["XP"].AsInt;
            int score = disconnectData["S"].AsInt;
            if (xp > 0 || score > 0)
            {
                if (DisconnectDataReceivedCallback != null)
                    DisconnectDataReceivedCallback(xp, score);

                else
                {
                    m_haveDCData = true;
                    m_DCScore = score;
                    m_DCXP = xp;
                }
            }
        }
    }

    /// <summary>
    /// Receives (xp, score) from disconnect data. Set it before account data loads, or call
    /// RetriggerDCCheck after setting it.
    /// </summary>
    public Action<int, int> DisconnectDataReceivedCallback;

    bool m_haveDCData = false;
    int m_DCScore;
    int m_DCXP;
    /// <summary>
    /// Delivers stored disconnect data a single time. The stored flag is cleared even when no
    /// callback is set, so the values are then dropped.
    /// </summary>
    public void RetriggerDCCheck()
    {
        if (m_haveDCData)
        {
            m_haveDCData = false;
            if (DisconnectDataReceivedCallback != null)
                DisconnectDataReceivedCallback(m_DCXP, m_DCScore);
        }
    }

    private void OnDisconnectDataError(PlayFabError error)
    {
        Debug.Log("Playfab --> Get disconnect info error: " + error.ErrorMessage);
    }

    /// <summary>
    /// Balances per currency code. It is replaced by each account response and updated locally, or
    /// set to the values the server returns.
    /// </summary>
    private Dictionary<string, int> m_currencies;

    public int Coins
    {
        // Indexes the dictionary directly, so it throws before account data has loaded; afterwards
        // OnUserAccountInfo has made sure "CN" exists.
        get { return m_currencies["CN"]; }
    }

    public int Gems
    {
        get { return m_currencies["GM"]; }
    }

    /// <summary>
    /// "XP" returns the level, not the points. Unknown currency IDs return 0 instead of throwing.
    /// </summary>
    public int GetCurrency(string ID)
    {
        if(ID == "XP")
            return m_XPLevel;
        if (!m_currencies.ContainsKey(ID))
            return 0;
        return m_currencies[ID];
    }

    public int XPLevel
    {
        get
        {
            return m_XPLevel;
        }
    }

    /// <summary>
    /// Fraction of the current level's requirement already earned: at level 2 (needs 400) with 100
    /// points it is 0.25.
    /// </summary>
    public float XPProgress
    {
        get
        {
            return m_xpPoints / XPPointsForLevel(XPLevel);
        }
    }

    /// <summary>
    /// The cast to float gives a fractional result instead of integer division: level 1 with 50
    /// points gives 50/200 = 0.25.
    /// </summary>
    public float XPProgressFor(int level, int xpPoints)
    {
        return xpPoints / (float)XPPointsForLevel(level);
    }

    private float m_xpPoints;

    /// <summary>
    /// A currency the player has no entry for counts as not affordable, even when amount is 0.
    /// </summary>
    public bool HasCurrency(string ID, int amount)
    {
        if (!m_currencies.ContainsKey(ID))
            return false;

        if (m_currencies[ID] < amount)
            return false;

        return true;
    }

    /// <summary>
    /// The caller's callback travels as CustomData and receives the name the server accepted with
    /// true, or an empty string with false.
    /// </summary>
    public void AttemptSetNickname(string nicknameAttempt, Action<string, bool> resultCallback)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
        {
            DisplayName = nicknameAttempt
        }, OnUsernameSet, OnUsernameFailed, resultCallback);
    }

    private void Update()
    {
    }

    public void OnUsernameSet(UpdateUserTitleDisplayNameResult result)
    {
        m_nickname = result.DisplayName;
        ((Action<string, bool>)result.CustomData)(result.DisplayName, true);
    }

    public void OnUsernameFailed(PlayFabError error)
    {
        ((Action<string, bool>)error.CustomData)(string.Empty, false);
    }

    /// <summary>
    /// Returns true when a request was sent, not when the purchase succeeded; that result arrives
    /// through callback. Every price must be affordable, and when there are several, the last one
    /// listed is the one requested. Each price is sent as an int. On success the price is deducted
    /// and the bundled currencies are added locally, so the item needs a bundle with currencies.
    /// </summary>
    public bool TryPurchaseCurrency(string ID, Action<bool> callback)
    {
        CatalogItem cItem = m_catalogItems.Find(x => x.ItemId.Equals(ID));
        if (cItem != null)
        {
            PurchaseItemRequest req = new PurchaseItemRequest();
            req.ItemId = ID;
            foreach (var it in cItem.VirtualCurrencyPrices)
            {
                if (!HasCurrency(it.Key, (int)it.Value))
                    return false;

                req.Price = (int)it.Value;
                req.VirtualCurrency = it.Key;
            }

            PlayFabClientAPI.PurchaseItem(req, x =>
            {
                if (x.Items != null)
                {
                    AddCurrency(req.VirtualCurrency, -req.Price);
                    foreach (var it in cItem.Bundle.BundledVirtualCurrencies)
                    {
                        AddCurrency(it.Key, (int)it.Value);
                    }
                }

                callback(x.Items != null);
            }, x => callback(false));
            return true;
        }
        return false;
    }

    /// <summary>
    /// On resume only: title data and news are fetched again when more than m_titleDataWaitTime
    /// minutes have passed since the last title data arrived.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if(paused == false)
        {
            if(DateTime.Now.Subtract(m_lastReceivedTitleData).TotalMinutes > m_titleDataWaitTime)
            {
                RequestTitleData();
                RequestTitleNews();
            }
        }
    }

    /// <summary>
    /// Sends the current car to the "uploadCar" script as four comma-separated strings. The core
    /// string is make and model, body and suspension followed by a fixed "C". The weapon string
    /// joins the components. The facade string is color, wheels, aerial and decal followed by four
    /// zeros. The custom string is windshield, 0 and owners. OnUploadCarSuccess stores the returned
    /// item ID.
    /// </summary>
    public void UploadCurrentCar()
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
        request.FunctionName = "uploadCar";

        CarInstanceDefinition carInfo = Bootstrap.Instance.InventoryManager.CurrentCar;

        string core = string.Format("{0},{1},{2},C", carInfo.m_carMakeAndModel.name, carInfo.m_body.ToString(), carInfo.m_suspension.ToString());
        string comps = string.Empty;
        for (int i = 0; i < carInfo.m_components.Length; ++i)
        {
            if (i != 0)
                comps += ",";
            comps += carInfo.m_components[i];
        }
        string skins = string.Format("{0},{1},{2},{3},0,0,0,0", carInfo.m_color,carInfo.m_wheels,carInfo.m_aerial,carInfo.m_decal);
        string other = string.Format("{0},{1},{2}", carInfo.m_windshield, 0, carInfo.m_owners);

        request.FunctionParameter = new
        {
            CoreComps = core,
            WeaponComps = comps,
            Facade = skins,
            Custom = other
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnUploadCarSuccess, OnCloudError);
    }

    /// <summary>
    /// Writes the server's new inventory item ID onto the current car, so later calls can refer to
    /// it by that ID.
    /// </summary>
    private void OnUploadCarSuccess(ExecuteCloudScriptResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            return;
        }
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        object newID = null;
        jsonResult.TryGetValue("item", out newID);
        Bootstrap.Instance.InventoryManager.CurrentCar.m_playfabID = (string)newID;
    }

    /// <summary>
    /// Adds a fixed amount locally on any reply from the script, without reading the returned
    /// balance.
    /// </summary>
    private void OnDebugCoinsSuccess(ExecuteCloudScriptResult result)
    {
        m_currencies["CN"] += 5000;
        if (m_currencyChangedDelegates.ContainsKey("CN") && m_currencyChangedDelegates["CN"] != null)
            m_currencyChangedDelegates["CN"]();
    }

    private void OnDebugGemsSuccess(ExecuteCloudScriptResult result)
    {
        m_currencies["GM"] += 100;
        if (m_currencyChangedDelegates.ContainsKey("GM") && m_currencyChangedDelegates["GM"] != null)
            m_currencyChangedDelegates["GM"]();
    }

    /// <summary>
    /// Shared handler for scripts whose callback is Action&lt;bool&gt; or absent. A script error
    /// reports false. When the result has "success" and a true value with "currencyKey" and
    /// "currencyAmount", that balance is set to the absolute amount and its listeners are notified.
    /// A result without "success" leads to no callback. No function result at all reports true.
    /// </summary>
    private void OnCloudSuccess(ExecuteCloudScriptResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            if(result.CustomData != null)
                ((Action<bool>)result.CustomData)(false);
        }
        else if (result.FunctionResult != null)
        {
            JsonObject jsonResult = result.FunctionResult as JsonObject;
            object success;
            
            if (jsonResult != null && jsonResult.TryGetValue("success", out success))
            {
                if ((bool)success)
                {
                    object currencyKey = null;
                    object currencyAmount = null;
                    bool hasCurrency = jsonResult.TryGetValue("currencyKey", out currencyKey) && jsonResult.TryGetValue("currencyAmount", out currencyAmount);
                    if (hasCurrency)
                    {
                        string currency = (string)currencyKey;
                        m_currencies[currency] = (int)(ulong)currencyAmount;
                        if (m_currencyChangedDelegates.ContainsKey(currency) && m_currencyChangedDelegates[currency] != null)
                            m_currencyChangedDelegates[currency]();
                    }
                }

                if (result.CustomData != null)
                    ((Action<bool>)result.CustomData)((bool)success);
            }
        }
        else if(result.CustomData != null)
            ((Action<bool>)result.CustomData)(true);
    }

    /// <summary>
    /// The callback is optional, so requests sent without CustomData fail silently.
    /// </summary>
    private void OnCloudError(PlayFabError error)
    {
        if (error.CustomData != null)
        {
            ((Action<bool>)error.CustomData)(false);
        }
    }

    /// <summary>
    /// On success the returned balance for "currencyKey" is set as an absolute value, and the
    /// callback gets the returned item ID with true. When the script reports no success the
    /// callback gets a null item with false.
    /// </summary>
    private void OnPurchaseContainerSuccess(ExecuteCloudScriptResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            ((Action<string, bool>)result.CustomData)(string.Empty, false);
        }
        else
        {
            JsonObject jsonResult = (JsonObject)result.FunctionResult;
            object itemResult = null;
            object success = null;
            object currencyKey = null;
            object currencyAmount = null;
            jsonResult.TryGetValue("success", out success);
            if ((bool)success)
            {
                jsonResult.TryGetValue("item", out itemResult);
                jsonResult.TryGetValue("currencyKey", out currencyKey);
                jsonResult.TryGetValue("currencyAmount", out currencyAmount);
                string currency = (string)currencyKey;
                m_currencies[currency] = (int)(ulong)currencyAmount;
                if (m_currencyChangedDelegates.ContainsKey(currency) && m_currencyChangedDelegates[currency] != null)
                    m_currencyChangedDelegates[currency]();
                Debug.Log("Server is giving us " + (string)itemResult);
            }

            ((Action<string, bool>)result.CustomData)((string)itemResult, (bool)success);
        }
    }

    /// <summary>
    /// CustomData must be the Action&lt;string, bool&gt; that PurchaseContainer passed in.
    /// </summary>
    private void OnPurchaseContainerError(PlayFabError error)
    {
        ((Action<string, bool>)error.CustomData)(string.Empty, false);
    }
    /// <summary>
    /// Shared by PurchaseCarContainer and FinishTutorial, which both pass an Action&lt;string[],
    /// bool&gt;.
    /// </summary>
    private void OnPurchaseCarContainerError(PlayFabError error)
    {
        ((Action<string[], bool>)error.CustomData)(null, false);
    }

    public void Give5000Coins()
    {
        ExecuteCloudScriptRequest forTest = new ExecuteCloudScriptRequest() { FunctionName = "give5000Coins" };
        PlayFabClientAPI.ExecuteCloudScript(forTest, OnDebugCoinsSuccess, OnCloudError);
    }

    public void Give100Gems()
    {
        ExecuteCloudScriptRequest forTest = new ExecuteCloudScriptRequest() { FunctionName = "give100Gems" };
        PlayFabClientAPI.ExecuteCloudScript(forTest, OnDebugGemsSuccess, OnCloudError);
    }

	/// <summary>
	/// The caller's callback travels as CustomData and is called from OnPurchaseContainerSuccess or
	/// OnPurchaseContainerError.
	/// </summary>
	public void PurchaseContainer(string name, Action<string, bool> resultCallback)
	{
        ExecuteCloudScriptRequest forTest = new ExecuteCloudScriptRequest()
        {
            FunctionName = "purchaseContainer",
            FunctionParameter = new
            {
                Container = name
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(forTest, OnPurchaseContainerSuccess, OnPurchaseContainerError, resultCallback);
	}

	/// <summary>
	/// Only the server is asked to change team; m_team is not updated here.
	/// </summary>
	public void ChangeTeam(int newTeam, Action<bool> callback)
	{
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() { FunctionName = "changeTeam", FunctionParameter = new { NewTeam = newTeam} };
		PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError, callback);
	}

    public void SelectCar(string newCar)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() { FunctionName = "selectCar", FunctionParameter = new { Car = newCar } };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError);
    }

	public void RevokeAllCars()
	{
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() { FunctionName = "revokeAllItems" };
		PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError);
	}

    /// <summary>
    /// The "rollNewCar" script's result handler adds the new car to the inventory and counts it
    /// toward its shop category.
    /// </summary>
    public void PurchaseCarContainer(string name, Action<string[], bool> resultCallback)
    {
        ExecuteCloudScriptRequest forTest = new ExecuteCloudScriptRequest()
        {
            FunctionName = "rollNewCar",
            FunctionParameter = new
            {
                Container = name
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(forTest, OnPurchaseCarContainerSuccess, OnPurchaseCarContainerError, resultCallback);
    }

    /// <summary>
    /// Result handler for "scrapCar". The XP values the script returns are only logged; the
    /// callback receives the script's success flag, and false on a script error.
    /// </summary>
    private void OnRevokeSuccess(ExecuteCloudScriptResult result)
    {
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            ((Action<bool>)result.CustomData)(false);
        }
        else
        {
            JsonObject jsonResult = (JsonObject)result.FunctionResult;
            object success = null;
            object xpLevel = null;
            object xpCurrent = null;
            jsonResult.TryGetValue("success", out success);
            if ((bool)success)
            {
                jsonResult.TryGetValue("XPLevel", out xpLevel);
                jsonResult.TryGetValue("XPCurrent", out xpCurrent);

                Debug.Log("New XP: " + xpLevel.ToString() + ", XPP: " + xpCurrent.ToString());
            }

            if(result.CustomData != null)
                ((Action<bool>)result.CustomData)((bool)success);
        }
    }

    private void OnRevokeError(PlayFabError error)
    {
        if(error.CustomData != null)
            ((Action<bool>)error.CustomData)(false);
    }

    public void RemoveInventoryItem(string itemID, Action<bool> resultCallback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "scrapCar",
            FunctionParameter = new
            {
                Car = itemID
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnRevokeSuccess, OnRevokeError, resultCallback);
    }

    /// <summary>
    /// No callback is passed, so OnCloudSuccess only applies a returned currency balance, if there
    /// is one.
    /// </summary>
    public void UpdateCar(string itemID, string newCustom)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "updateCar",
            FunctionParameter = new
            {
                Car = itemID,
                Custom = newCustom
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError);
    }

    /// <summary>
    /// The script's reply may carry "currencyKey" and "currencyAmount", which OnCloudSuccess
    /// applies. Local XP comes from AddXP, not from this reply.
    /// </summary>
    public void GiveXP(int Amount)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "giveXP",
            FunctionParameter = new
            {
                XP = Amount
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError);
    }

    public void AddPerk(string itemID, string perk, Action<bool> resultCallback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "addPerk",
            FunctionParameter = new
            {
                Car = itemID,
                Perk = perk
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError, resultCallback);
    }

    /// <summary>
    /// On success, one extra slot is added and the returned "amount" becomes the new absolute "GM"
    /// balance, not a delta.
    /// </summary>
    private void OnBuySlotSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            ((Action<bool>)result.CustomData)(false);
        }
        else
        {
            object success = null;
            object amount = null;
            jsonResult.TryGetValue("success", out success);
            if ((bool)success)
            {
                jsonResult.TryGetValue("amount", out amount);
                Bootstrap.Instance.InventoryManager.AddExtraSlot(1);
                Bootstrap.Instance.PlayfabManager.SetCurrency("GM", (int)(ulong)amount);
            }
            
            ((Action<bool>)result.CustomData)((bool)success);
        }
    }

    public void BuySlot(Action<bool> resultCallback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "buySlot",
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnBuySlotSuccess, OnCloudError, resultCallback);
    }

    /// <summary>
    /// OnWatchAdSuccess reports the result and syncs the shop ad count with the server.
    /// </summary>
    public void WatchAd(Action<bool> callback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "watchAd",
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnWatchAdSuccess, OnCloudError, callback);
    }

    /// <summary>
    /// Whatever the success flag, a returned "watched" count with a "currentDate" is passed on to
    /// the ad manager, so the daily limit follows the server's count.
    /// </summary>
    private void OnWatchAdSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        if (result.Error != null)
        {
            if (result.CustomData != null)
                ((Action<bool>)result.CustomData)(false);
        }
        else
        {
            object success = null;
            jsonResult.TryGetValue("success", out success);
            object watched = null;
            jsonResult.TryGetValue("watched", out watched);
            object currentDate = null;
            jsonResult.TryGetValue("currentDate", out currentDate);
            if (success != null && (bool)success)
            {
                ((Action<bool>)result.CustomData)((bool)success);
			}
            else
            {
                ((Action<bool>)result.CustomData)(false);
            }
            if(watched != null && currentDate != null)
            {
                Bootstrap.Instance.AdManager.SetAdsWatched("Shop", (int)(ulong)watched, (string)currentDate);
            }
        }
    }

    /// <summary>
    /// On success the server's car strings are put into a donation array in the order item, body,
    /// components, custom, facade, empty, perks. A missing "perks" value becomes an empty string.
    /// The team chosen during the tutorial becomes m_team, and the stored choice is reset to -1.
    /// The car is added and counted toward its category before the callback.
    /// </summary>
    private void OnTutorialSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        object itemResult = null;
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            if (result.CustomData != null)
                ((Action<string[], bool>)result.CustomData)(null, false);
        }
        else
        {
            object bodyResult = null;
            object componentResult = null;
            object facadeResult = null;
            object customResult = null;
            object perksResult = null;
            object success = null;

            jsonResult.TryGetValue("success", out success);
            if ((bool)success)
            {

                jsonResult.TryGetValue("item", out itemResult);
                jsonResult.TryGetValue("body", out bodyResult);
                jsonResult.TryGetValue("components", out componentResult);
                jsonResult.TryGetValue("custom", out customResult);
                jsonResult.TryGetValue("facade", out facadeResult);
                if (!jsonResult.TryGetValue("perks", out perksResult)) perksResult = string.Empty;
                m_team = Bootstrap.Instance.m_tutorialJoinTeam;
                Bootstrap.Instance.m_tutorialJoinTeam = -1;
                Debug.Log(string.Format("Server is giving us {0}:{1}:{2}:{3}", (string)bodyResult, (string)componentResult, (string)customResult, (string)facadeResult, (string)perksResult));
                string[] donation = new string[] { (string)itemResult, (string)bodyResult, (string)componentResult, (string)customResult, (string)facadeResult, string.Empty, (string)perksResult };
                CarInstanceDefinition newCar = Bootstrap.Instance.InventoryManager.AddInventoryCar(donation);
                AddCarForCategory(newCar);
                m_doneTutorial = true;
                ((Action<string[], bool>)result.CustomData)(donation, (bool)success);
            }
            else
            {
                ((Action<string[], bool>)result.CustomData)(null, false);
            }
        }
    }

    /// <summary>
    /// Sends the team picked during the tutorial as OldTeam. Errors use OnPurchaseCarContainerError
    /// because the callback type is the same Action&lt;string[], bool&gt;.
    /// </summary>
    public void FinishTutorial(Action<string[], bool> resultCallback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "finishTutorial",
            FunctionParameter = new
            {
                OldTeam = Bootstrap.Instance.m_tutorialJoinTeam,
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnTutorialSuccess, OnPurchaseCarContainerError, resultCallback);
    }

    /// <summary>
    /// Same steps as OnTutorialSuccess, plus applying the returned absolute balance for
    /// "currencyKey" and notifying its listeners before the car is added.
    /// </summary>
    private void OnPurchaseCarContainerSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        object itemResult = null;
        if (result.Error != null)
        {
            Debug.Log(result.Error.Message);
            Debug.Log(result.Error.StackTrace);
            ((Action<string[], bool>)result.CustomData)(null, false);
        }
        else
        {
            object bodyResult = null;
            object componentResult = null;
            object facadeResult = null;
            object customResult = null;
            object currencyKey = null;
            object currencyAmount = null;
            object success = null;
            object perksResult = null;
            jsonResult.TryGetValue("success", out success);
            if((bool)success)
            {
                
                jsonResult.TryGetValue("item", out itemResult);
                jsonResult.TryGetValue("body", out bodyResult);
                jsonResult.TryGetValue("components", out componentResult);
                jsonResult.TryGetValue("custom", out customResult);
                jsonResult.TryGetValue("facade", out facadeResult);
                jsonResult.TryGetValue("currencyKey", out currencyKey);
                jsonResult.TryGetValue("currencyAmount", out currencyAmount);
                if (!jsonResult.TryGetValue("perks", out perksResult)) perksResult = string.Empty;

                string currency = (string)currencyKey;
                m_currencies[currency] = (int)(ulong)currencyAmount;
                if (m_currencyChangedDelegates.ContainsKey(currency) && m_currencyChangedDelegates[currency] != null)
                    m_currencyChangedDelegates[currency]();
                Debug.Log(string.Format("Server is giving us {0}:{1}:{2}:{3}", (string)bodyResult, (string)componentResult, (string)customResult, (string)facadeResult, (string)perksResult));
                string[] donation = new string[] { (string)itemResult, (string)bodyResult, (string)componentResult, (string)customResult, (string)facadeResult, string.Empty, (string)perksResult };
                CarInstanceDefinition raw = Bootstrap.Instance.InventoryManager.AddInventoryCar(donation);
                AddCarForCategory(raw);
                ((Action<string[], bool>)result.CustomData)(donation, (bool)success);
            }
            else
            {
                ((Action<string[], bool>)result.CustomData)(null, false);
            }
        }
    }

    /// <summary>
    /// Bumps the bought count for the car's category. For each chest rule on that category whose
    /// required amount equals the new count, "UnlockCat_&lt;ItemId&gt;" is set in PlayerPrefs.
    /// Example: required 3, so the flag is written on the third car of that category and not on the
    /// fourth.
    /// </summary>
    private void AddCarForCategory(CarInstanceDefinition car)
    {
        if (!m_carCategoriesPurchased.ContainsKey(car.m_carMakeAndModel.m_shopCategory))
            m_carCategoriesPurchased.Add(car.m_carMakeAndModel.m_shopCategory, 0);
        m_carCategoriesPurchased[car.m_carMakeAndModel.m_shopCategory]++;

        foreach (var it in m_categoryUnlockData)
        {
            if (it.Value.m_requiredClass == car.m_carMakeAndModel.m_shopCategory && it.Value.m_requiredAmount == m_carCategoriesPurchased[car.m_carMakeAndModel.m_shopCategory])
            {
                PlayerPrefs.SetInt("UnlockCat_" + it.Key, 1);
            }
        }
    }

    /// <summary>
    /// No callback is passed, so OnCloudSuccess only applies a currency balance if the script
    /// returns one.
    /// </summary>
    public void OnCombo(string comboData)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "comboUpdate",
			FunctionParameter = new
			{
				data = comboData,
			}
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCloudSuccess, OnCloudError);
	}

    private void GiveCoinForShareCloudscript(Action<bool> callback)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest() { FunctionName = "GiveCoinForShare" };
        PlayFabClientAPI.ExecuteCloudScript(request, OnCoinShareSuccess, OnCloudError, callback);
    }
    /// <summary>
    /// On success the title-data share reward is added to "CN" locally. A returned "currentDate"
    /// string, in yyyyMMdd form, replaces the local reward date whatever the success flag.
    /// </summary>
    private void OnCoinShareSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        if (result.Error == null)
        {
            object success = null;
            object currentDate = null;
            jsonResult.TryGetValue("success", out success);
            jsonResult.TryGetValue("currentDate", out currentDate);
            if ((bool)success)
            {
                AddCurrency("CN", m_coinsForShare);
                ((Action<bool>)result.CustomData)(true);
            }
            else
            {
                ((Action<bool>)result.CustomData)(false);
            }
            if (currentDate != null)
            {
                m_sharingCoinsDateTime = int.Parse((string)currentDate);
            }
        }
        else
        {
            ((Action<bool>)result.CustomData)(false);
        }
    }

	public void UpgradeCar(string carPlayfabID, Action<bool, string, string, string> callback)
	{
		ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
		{
			FunctionName = "upgradeCar",
			FunctionParameter = new
			{
				Car = carPlayfabID
			},
		};
        PlayFabClientAPI.ExecuteCloudScript(request, OnUpgradeCarSuccess, OnUpgradeCarError, callback);
    }

    /// <summary>
    /// On success the returned balance is applied, then the car found by its inventory ID gets the
    /// new rarity. The returned perk slot string is appended to m_perkSlots and the perk is added
    /// to its list. The callback receives the ID, rarity and perk; any failure receives false and
    /// empty strings.
    /// </summary>
    private void OnUpgradeCarSuccess(ExecuteCloudScriptResult result)
    {
        JsonObject jsonResult = (JsonObject)result.FunctionResult;
        if(result.Error == null)
        {
            object success = null;
            jsonResult.TryGetValue("success", out success);
            if ((bool)success)
            {
                object inventoryID = null;
                jsonResult.TryGetValue("itemID", out inventoryID);
                object newRarity = null;
                jsonResult.TryGetValue("rarity", out newRarity);
                object newPerk = null;
                jsonResult.TryGetValue("perk", out newPerk);
                object newPerkSlot = null;
                jsonResult.TryGetValue("perkSlot", out newPerkSlot);
                object currencyKey = null;
                jsonResult.TryGetValue("currencyKey", out currencyKey);
                object currencyAmount = null;
                jsonResult.TryGetValue("currencyAmount", out currencyAmount);

                string currency = (string)currencyKey;
                m_currencies[currency] = (int)(ulong)currencyAmount;
                if (m_currencyChangedDelegates.ContainsKey(currency) && m_currencyChangedDelegates[currency] != null)
                    m_currencyChangedDelegates[currency]();
                
                CarInstanceDefinition car = Bootstrap.Instance.InventoryManager.Find((string)inventoryID);
                car.m_rarity = (string)newRarity;
                car.m_perkSlots += (string)newPerkSlot;
                car.m_perks.Add((string)newPerk);

                ((Action<bool, string, string, string>)result.CustomData)(true, (string)inventoryID, (string)newRarity, (string)newPerk);
            }
            else
            {
                ((Action<bool, string, string, string>)result.CustomData)(false, string.Empty, string.Empty, string.Empty);
            }
        }
        else
        {
            ((Action<bool, string, string, string>)result.CustomData)(false, string.Empty, string.Empty, string.Empty);
        }
    }

    private void OnUpgradeCarError(PlayFabError error)
    {
        ((Action<bool, string, string, string>)error.CustomData)(false, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Carries one validation attempt through the PlayFab request as CustomData. m_price is in
    /// hundredths of the currency unit, and m_custom is set by retries so OnValidateReceiptError
    /// can tell them apart from first attempts.
    /// </summary>
    private class ValidateReceiptHolder
    {
        public string m_receipt;
        public string m_currency;
        public int m_price;
        public Action<object> m_success;
        public Action<object, PlayFabError> m_failure;
        public int m_gems;
        public object m_custom;
    };

    /// <summary>
    /// Price is converted to hundredths, so 4.99 becomes 499. The outer receipt JSON's "Payload"
    /// string is unescaped by collapsing doubled backslashes and escaped quotes so it parses as
    /// JSON. Its "json" and "signature" strings are unescaped the same way, with escaped slashes
    /// restored, before being sent for Google Play validation.
    /// </summary>
    public void ValidateReceipt(string receipt, string currency, decimal price, int gems, Action<object> success, Action<object, PlayFabError> failure, object custom = null)
    {
        ValidateReceiptHolder feedback = new ValidateReceiptHolder();
        feedback.m_failure = failure;
        feedback.m_success = success;
        feedback.m_receipt = receipt;
        feedback.m_currency = currency;
        feedback.m_gems = gems;
        feedback.m_price = (int)(price * new decimal(100));
        feedback.m_custom = custom;

        JSONObject json = new JSONObject(receipt);
        string recStr = json["Payload"].AsString;
        recStr = recStr.Replace(@"\\", @"\");
        recStr = recStr.Replace("\\\"", "\"");

        

        ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();

        JSONObject java = new JSONObject(recStr);
        request.ReceiptJson = java["json"].AsString.Replace(@"\\", @"\").Replace("\\\"", "\"").Replace(@"\/", @"/");
        request.Signature = java["signature"].AsString.Replace(@"\\", @"\").Replace("\\\"", "\"").Replace(@"\/", @"/");
        request.CurrencyCode = currency;
        request.PurchasePrice = (uint)(price * new decimal(100));

        PlayFabClientAPI.ValidateGooglePlayPurchase(request, OnSuccessGoogle, OnValidateReceiptError, feedback);
    }

    /// <summary>
    /// Marks VTD and calls the holder's success callback, passing the holder itself.
    /// </summary>
    public void OnSuccessApple(ValidateIOSReceiptResult result)
    {
        m_hasVTD = true;
        ((ValidateReceiptHolder)result.CustomData).m_success(result.CustomData);
    }

    public void OnSuccessGoogle(ValidateGooglePlayPurchaseResult result)
    {
        m_hasVTD = true;
        ((ValidateReceiptHolder)result.CustomData).m_success(result.CustomData);
    }

    /// <summary>
    /// First attempts (m_custom null) are saved as failed receipts before the failure callback
    /// runs. Retries carry their ReceiptRetry in m_custom, so they are not saved a second time.
    /// </summary>
    public void OnValidateReceiptError(PlayFabError error)
    {
        ValidateReceiptHolder feedback = ((ValidateReceiptHolder)error.CustomData);
        if(feedback.m_custom == null)
            AddFailedReceipt(feedback.m_receipt, feedback.m_currency, feedback.m_price, feedback.m_gems);
        feedback.m_failure(error.CustomData, error);
    }

    /// <summary>
    /// Appends to all four lists at the same index and rewrites the full set to PlayerPrefs.
    /// </summary>
    public void AddFailedReceipt(string receipt, string currency, int price, int gems)
    {
        m_failedReceipts.Add(receipt);
        m_failedCurrencies.Add(currency);
        m_failedPrices.Add(price);
        m_failedGems.Add(gems);
        WriteFailedReceipts();
    }

    /// <summary>
    /// Deletes keys up to the current list count, so it must run before the lists are replaced with
    /// shorter ones, as DoneProcessingFailedReceipt does; otherwise stale keys would remain.
    /// </summary>
    public void ClearPlayerPrefReceipts()
    {
        for (int i = 0; i < m_failedReceipts.Count; ++i)
        {
            PlayerPrefs.DeleteKey("FailedReceipt" + i);
            PlayerPrefs.DeleteKey("FailedCurrency" + i);
            PlayerPrefs.DeleteKey("FailedPrice" + i);
            PlayerPrefs.DeleteKey("FailedGems" + i);
        }
        PlayerPrefs.DeleteKey("FailedReceipts");
    }
    private void WriteFailedReceipts()
    {
        PlayerPrefs.SetInt("FailedReceipts", m_failedReceipts.Count);
        for (int i = 0; i < m_failedReceipts.Count; ++i)
        {
            PlayerPrefs.SetString("FailedReceipt" + i, m_failedReceipts[i]);
            PlayerPrefs.SetString("FailedCurrency" + i, m_failedCurrencies[i]);
            PlayerPrefs.SetInt("FailedPrice" + i, m_failedPrices[i]);
            PlayerPrefs.SetInt("FailedGems" + i, m_failedGems[i]);
        }
    }

    /// <summary>
    /// Rebuilds the lists from PlayerPrefs after each login. With no count key the lists stay
    /// empty.
    /// </summary>
    private void LoadFailedReceipts()
    {
        m_failedReceipts.Clear();
        m_failedCurrencies.Clear();
        m_failedPrices.Clear();
        m_failedGems.Clear();
        if (!PlayerPrefs.HasKey("FailedReceipts"))
        {
            Debug.Log("No items in receipts");
            return;
        }
        int count = PlayerPrefs.GetInt("FailedReceipts");
        for (int i = 0; i < count; ++i)
        {
            m_failedReceipts.Add(PlayerPrefs.GetString("FailedReceipt" + i));
            m_failedCurrencies.Add(PlayerPrefs.GetString("FailedCurrency" + i));
            m_failedPrices.Add(PlayerPrefs.GetInt("FailedPrice" + i));
            m_failedGems.Add(PlayerPrefs.GetInt("FailedGems" + i));
        }
        Debug.Log("Loaded " + count + " items");
    }

    public int FailedReceiptCount
    {
        get { return m_failedReceipts.Count; }
    }
    /// <summary>
    /// State for a retry pass: the index being validated, the indices to remove afterwards, and the
    /// callback for the final counts.
    /// </summary>
    private class ReceiptRetry
    {
        public Action<int, int> m_callback;
        public int m_index;
        public List<int> m_succeeded = new List<int>();
    }
    /// <summary>
    /// Starts at index 0 without checking the count, so call it only when FailedReceiptCount is
    /// above zero.
    /// </summary>
    public void RetryFailedReceipts(Action<int, int> callback)
    {
        ReceiptRetry retry = new ReceiptRetry();
        retry.m_callback = callback;
        retry.m_index = 0;
        RetryFailedReceipt(retry);
    }

    /// <summary>
    /// The stored price is turned back from hundredths (499 becomes 4.99), and ValidateReceipt
    /// converts it again. Passing the retry state as custom keeps the failure from being saved a
    /// second time.
    /// </summary>
    private void RetryFailedReceipt(ReceiptRetry currentItem)
    {
        ValidateReceipt(m_failedReceipts[currentItem.m_index], m_failedCurrencies[currentItem.m_index], (decimal)m_failedPrices[currentItem.m_index] / new decimal(100), m_failedGems[currentItem.m_index], SuccessRetryReceipt, FailRetryReceipt, currentItem);
    }

    /// <summary>
    /// A receipt that validates on retry grants its stored gems locally and is marked for removal.
    /// </summary>
    private void SuccessRetryReceipt(object custom)
    {
        ValidateReceiptHolder val = (ValidateReceiptHolder)custom;
        ReceiptRetry retryItem = (ReceiptRetry)val.m_custom;
        AddCurrency("GM", m_failedGems[retryItem.m_index]);
        retryItem.m_succeeded.Add(retryItem.m_index);
        DoneProcessingFailedReceipt(retryItem);
    }

    /// <summary>
    /// ReceiptAlreadyUsed means the receipt needs no further retries, so it is marked for removal
    /// without granting gems. Other errors keep it for a later pass.
    /// </summary>
    private void FailRetryReceipt(object custom, PlayFabError error)
    {
        ValidateReceiptHolder val = (ValidateReceiptHolder)custom;
        ReceiptRetry retryItem = (ReceiptRetry)val.m_custom;
        if (error.Error == PlayFabErrorCode.ReceiptAlreadyUsed)
        {
            retryItem.m_succeeded.Add(retryItem.m_index);
        }
        DoneProcessingFailedReceipt(retryItem);
    }

    /// <summary>
    /// Receipts are validated one at a time, each starting after the previous reply. After the last
    /// one, the kept entries are copied, old keys are deleted and the new lists saved. The callback
    /// receives (removed, total): three receipts with one validated gives (1, 3).
    /// </summary>
    private void DoneProcessingFailedReceipt(ReceiptRetry retryItem)
    {
        retryItem.m_index++;
        if (retryItem.m_index == m_failedReceipts.Count)
        {
            List<string> newReceipts = new List<string>();
            List<string> newCurrencies = new List<string>();
            List<int> newPrices = new List<int>();
            List<int> newGems = new List<int>();
            for (int i = 0; i < m_failedReceipts.Count; ++i)
            {
                if (!retryItem.m_succeeded.Contains(i))
                {
                    newReceipts.Add(m_failedReceipts[i]);
                    newCurrencies.Add(m_failedCurrencies[i]);
                    newPrices.Add(m_failedPrices[i]);
                    newGems.Add(m_failedGems[i]);
                }
            }
            ClearPlayerPrefReceipts();
            m_failedReceipts = newReceipts;
            m_failedCurrencies = newCurrencies;
            m_failedPrices = newPrices;
            m_failedGems = newGems;
            WriteFailedReceipts();
            retryItem.m_callback(retryItem.m_index - newReceipts.Count, retryItem.m_index);
        }
        else
        {
            RetryFailedReceipt(retryItem);
        }
    }

    /// <summary>
    /// Links the current Facebook session to this account. In the callback the first flag is true
    /// when the Facebook login belongs to another account whose level has been fetched; the second
    /// is true when this profile is linked, already linked or switched.
    /// </summary>
    public void LinkAccounts(Action<bool, bool> callback)
    {
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest()
        {
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
        }, OnLinkResult, OnLinkError, callback);
    }

    private void OnLinkResult(LinkFacebookAccountResult result)
    {
        Debug.Log("Got a result!");
        m_haveFacebook = true;
        ((Action<bool, bool>)result.CustomData)(false, true);
    }

    /// <summary>
    /// LinkedAccountAlreadyClaimed leads to a lookup of the owning account's level, passing the
    /// callback along. AccountAlreadyLinked counts as linked. Other errors report (false, false).
    /// </summary>
    private void OnLinkError(PlayFabError error)
    {
        if (error.Error == PlayFabErrorCode.LinkedAccountAlreadyClaimed)
        {
            PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest()
            {
                FacebookIDs = new List<string>() { Bootstrap.Instance.FacebookManager.LoggedInID }
            }, OnGetLinkedAccounts, OnGetLinkedAccountsError, error.CustomData);
        }
        else if(error.Error == PlayFabErrorCode.AccountAlreadyLinked)
        {
            ((Action<bool, bool>)(error.CustomData))(false, true);
        }
        else
        {
            ((Action<bool, bool>)(error.CustomData))(false, false);
            Debug.Log("Got an error!");
        }
    }

    /// <summary>
    /// Uses the first ID returned for the Facebook login and asks the "getLevelForPlayer" script
    /// for that account's level, passing the callback on to OnGetXPForAccount.
    /// </summary>
    private void OnGetLinkedAccounts(GetPlayFabIDsFromFacebookIDsResult result)
    {
        Debug.Log("New ID: " + result.Data[0].PlayFabId);
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
        {
            FunctionName = "getLevelForPlayer",
            FunctionParameter = new
            {
                ID = result.Data[0].PlayFabId
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, OnGetXPForAccount, OnCloudError, result.CustomData);
    }

    public bool IsFacebookLinked
    {
        get
        {
            return m_haveFacebook;
        }
    }

    private void OnGetLinkedAccountsError(PlayFabError error)
    {
        ((Action<bool, bool>)error.CustomData)(false, false);
    }

    /// <summary>
    /// ForceLink moves the Facebook login onto this account, away from any account that holds it.
    /// </summary>
    public void ForceLinkCurrentProfile(Action<bool, bool> callback)
    {
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest()
        {
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            ForceLink = true,
        }, OnLinkResult, OnLinkError, callback);
    }

    /// <summary>
    /// Logs in with Facebook and sets m_relinkLogIn so that OnUserAccountInfo reports to callback
    /// instead of the startup flags. The device's custom ID is then force-linked to that account,
    /// so later launches log into it; that link's result is ignored. A failed Facebook login
    /// reports (false, false).
    /// </summary>
    public void ForceSwitchCurrentProfile(Action<bool, bool> callback)
    {
        var request = new LoginWithFacebookRequest();
        request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
        m_relinkLogIn = true;
        PlayFabClientAPI.LoginWithFacebook(request, (result) =>
        {
            Bootstrap.Instance.InventoryManager.Reset();
            result.CustomData = callback;

            FinishedLoggingIn(result);
            var linkRequest = new LinkCustomIDRequest()
            {
                CustomId = PlayerPrefs.GetString("ID"),
                ForceLink = true,
            };
            PlayFabClientAPI.LinkCustomID(linkRequest, (resultLink) =>
            {
            }, errorLink =>
            {

            });
        }, (error) =>
        {
            callback(false, false);
        });
    }

    /// <summary>
    /// Chooses between the startup and relink endings in OnUserAccountInfo. It is set by
    /// ForceSwitchCurrentProfile and is not cleared here.
    /// </summary>
    bool m_relinkLogIn = false;
}
