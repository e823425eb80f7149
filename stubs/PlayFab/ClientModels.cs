// Stand-in for the PlayFab client SDK models (PlayFab.ClientModels): the requests the game sends
// and the results it reads. Every result carries the CustomData given with its request.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	/// <summary>
	/// In the PlayFab SDK a result also carries the Request it answers; here it holds only
	/// CustomData, which PlayFabClientAPI fills from the custom data passed to the call.
	/// </summary>
	public class PlayFabResultCommon
	{
		public object CustomData;
	}

	// Login

	public class LoginWithCustomIDRequest
	{
		public string TitleId;
		public string CustomId;
		public bool CreateAccount;
	}

	public class LoginWithFacebookRequest
	{
		public string AccessToken;
	}

	public class LoginResult : PlayFabResultCommon
	{
		public string PlayFabId;
	}

	public class LinkCustomIDRequest
	{
		public string CustomId;
		public bool ForceLink;
	}

	public class LinkCustomIDResult : PlayFabResultCommon
	{
	}

	public class LinkFacebookAccountRequest
	{
		public string AccessToken;
		public bool ForceLink;
	}

	public class LinkFacebookAccountResult : PlayFabResultCommon
	{
	}

	public class GetPlayFabIDsFromFacebookIDsRequest
	{
		public List<string> FacebookIDs;
	}

	public class FacebookPlayFabIdPair
	{
		public string PlayFabId;
	}

	public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon
	{
		public List<FacebookPlayFabIdPair> Data;
	}

	public class GetPhotonAuthenticationTokenRequest
	{
		public string PhotonApplicationId;
	}

	public class GetPhotonAuthenticationTokenResult : PlayFabResultCommon
	{
		public string PhotonCustomAuthenticationToken;
	}

	// Account

	public class GetPlayerCombinedInfoRequestParams
	{
		public bool GetUserAccountInfo;
		public bool GetUserData;
		public bool GetUserReadOnlyData;
		public bool GetUserInventory;
		public bool GetUserVirtualCurrency;
		public bool GetPlayerStatistics;
	}

	public class GetPlayerCombinedInfoRequest
	{
		public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
	}

	public class UserTitleInfo
	{
		public string DisplayName;
	}

	/// <summary>
	/// Empty here, while the SDK's version holds the player's Facebook id and name;
	/// GetPlayerCombinedInfo in this stub never sets it.
	/// </summary>
	public class UserFacebookInfo
	{
	}

	public class UserAccountInfo
	{
		public DateTime Created;
		public UserTitleInfo TitleInfo;
		public UserFacebookInfo FacebookInfo;
	}

	public class UserDataRecord
	{
		public string Value;
	}

	/// <summary>
	/// The SDK's StatisticValue also carries a Version; here there is only the name and the value.
	/// </summary>
	public class StatisticValue
	{
		public string StatisticName;
		public int Value;
	}

	public class ItemInstance
	{
		public string ItemId;
		public string ItemInstanceId;
		public int? RemainingUses;
		public Dictionary<string, string> CustomData;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public Dictionary<string, UserDataRecord> UserData;
		public Dictionary<string, UserDataRecord> UserReadOnlyData;
		public List<ItemInstance> UserInventory;
		public Dictionary<string, int> UserVirtualCurrency;
		public List<StatisticValue> PlayerStatistics;
	}

	public class GetPlayerCombinedInfoResult : PlayFabResultCommon
	{
		public GetPlayerCombinedInfoResultPayload InfoResultPayload;
	}

	public class GetUserInventoryRequest
	{
	}

	public class GetUserInventoryResult : PlayFabResultCommon
	{
		public List<ItemInstance> Inventory;
	}

	public class GetUserDataRequest
	{
	}

	public class GetUserDataResult : PlayFabResultCommon
	{
		public Dictionary<string, UserDataRecord> Data;
	}

	public class UpdateUserDataRequest
	{
		public Dictionary<string, string> Data;
		public List<string> KeysToRemove;
	}

	public class UpdateUserDataResult : PlayFabResultCommon
	{
	}

	public class UpdateUserTitleDisplayNameRequest
	{
		public string DisplayName;
	}

	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
	{
		public string DisplayName;
	}

	public class AndroidDevicePushNotificationRegistrationRequest
	{
		public string DeviceToken;
		public bool SendPushNotificationConfirmation;
		public string ConfirmationMessage;
	}

	public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon
	{
	}

	// Title

	public class GetTitleDataRequest
	{
	}

	public class GetTitleDataResult : PlayFabResultCommon
	{
		public Dictionary<string, string> Data;
	}

	public class TitleNewsItem
	{
		public string NewsId;
		public string Title;
		public string Body;
	}

	public class GetTitleNewsRequest
	{
		public int Count;
	}

	public class GetTitleNewsResult : PlayFabResultCommon
	{
		public List<TitleNewsItem> News;
	}

	public class CatalogItemBundleInfo
	{
		public Dictionary<string, uint> BundledVirtualCurrencies;
	}

	public class CatalogItem
	{
		public string ItemId;
		public string CustomData;
		public Dictionary<string, uint> VirtualCurrencyPrices;
		public CatalogItemBundleInfo Bundle;
	}

	public class GetCatalogItemsRequest
	{
	}

	public class GetCatalogItemsResult : PlayFabResultCommon
	{
		public List<CatalogItem> Catalog;
	}

	// Purchases

	public class PurchaseItemRequest
	{
		public string ItemId;
		public string VirtualCurrency;
		public int Price;
	}

	public class PurchaseItemResult : PlayFabResultCommon
	{
		public List<ItemInstance> Items;
	}

	public class ValidateGooglePlayPurchaseRequest
	{
		public string ReceiptJson;
		public string Signature;
		public string CurrencyCode;
		public uint? PurchasePrice;
	}

	public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
	{
	}

	public class ValidateIOSReceiptResult : PlayFabResultCommon
	{
	}

	// CloudScript

	public class ExecuteCloudScriptRequest
	{
		public string FunctionName;
		public object FunctionParameter;
	}

	public class ScriptExecutionError
	{
		public string Error;
		public string Message;
		public string StackTrace;
	}

	public class ExecuteCloudScriptResult : PlayFabResultCommon
	{
		public object FunctionResult;
		public ScriptExecutionError Error;
	}
}
