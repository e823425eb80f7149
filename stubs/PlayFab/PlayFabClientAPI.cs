// Stand-in for the PlayFab client API (PlayFab.PlayFabClientAPI): the game's back end is not
// rebuilt. This is a plain in-memory title (its id, title data, catalogue, news and starting
// currencies, loaded from PlayFab/title.json beside the program) and in-memory players keyed by
// custom id; a login for another title id is refused.
// Every call answers on a later engine frame, in request order, handing the request's custom data
// to the result or error. CloudScript functions are whatever a test or the host registers with
// RegisterCloudScript. Receipts are refused unless a test sets AcceptReceipts; Facebook calls
// fail (no sign-in).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	public class PlayFabTitle
	{
		public string TitleId;
		public Dictionary<string, int> Currencies = new Dictionary<string, int>();
		public Dictionary<string, string> TitleData = new Dictionary<string, string>();
		public List<CatalogItem> Catalog = new List<CatalogItem>();
		public List<TitleNewsItem> News = new List<TitleNewsItem>();
	}

	public class PlayFabPlayer
	{
		public string PlayFabId;
		public string DisplayName;
		public DateTime Created;
		public string PushToken;
		public Dictionary<string, string> UserData = new Dictionary<string, string>();
		public Dictionary<string, string> ReadOnlyData = new Dictionary<string, string>();
		public List<ItemInstance> Inventory = new List<ItemInstance>();
		public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int>();
		public Dictionary<string, int> Statistics = new Dictionary<string, int>();
	}

	public static class PlayFabClientAPI
	{
		public static PlayFabTitle Title;
		public static Dictionary<string, PlayFabPlayer> Players;
		public static PlayFabPlayer CurrentPlayer;
		public static bool AcceptReceipts;

		private static Dictionary<string, Func<JsonObject, object>> s_cloudScripts;

		static PlayFabClientAPI()
		{
			Reset();
		}

		// Back to the state of title.json: no players, no CloudScript functions, receipts refused.
		public static void Reset()
		{
			string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "title.json"));
			Title = JsonSerializer.Deserialize<PlayFabTitle>(json, new JsonSerializerOptions { IncludeFields = true });
			Players = new Dictionary<string, PlayFabPlayer>();
			CurrentPlayer = null;
			AcceptReceipts = false;
			s_cloudScripts = new Dictionary<string, Func<JsonObject, object>>();
			PlayFabSettings.TitleId = null;
			PlayFabGoogleCloudMessaging._RegistrationReadyCallback = null;
			PlayFabGoogleCloudMessaging._RegistrationCallback = null;
			PlayFabGoogleCloudMessaging.DeviceToken = null;
		}

		// The handler gets the call's FunctionParameter as JSON (an empty object when there is none)
		// and its return value goes back through JSON as the FunctionResult.
		public static void RegisterCloudScript(string functionName, Func<JsonObject, object> handler)
		{
			s_cloudScripts[functionName] = handler;
		}

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				// The SDK fills a null TitleId from PlayFabSettings.TitleId before sending a
				// login; here the request's own TitleId is compared as given, so a login must set
				// it to the id read from title.json.
				if (request.TitleId != Title.TitleId)
					throw new Failure(PlayFabErrorCode.InvalidTitleId, "Invalid title id");
				PlayFabPlayer player;
				if (!Players.TryGetValue(request.CustomId, out player))
				{
					if (!request.CreateAccount)
						throw new Failure(PlayFabErrorCode.AccountNotFound, "User not found");
					player = new PlayFabPlayer();
					player.PlayFabId = NewId();
					player.Created = DateTime.UtcNow;
					player.VirtualCurrency = new Dictionary<string, int>(Title.Currencies);
					Players.Add(request.CustomId, player);
				}
				CurrentPlayer = player;
				return new LoginResult() { PlayFabId = player.PlayFabId };
			});
		}

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer<LoginResult>(null, resultCallback, errorCallback, () => throw NoFacebook());
		}

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer<LinkFacebookAccountResult>(customData, resultCallback, errorCallback, () => throw NoFacebook());
		}

		public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer<GetPlayFabIDsFromFacebookIDsResult>(customData, resultCallback, errorCallback, () => throw NoFacebook());
		}

		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				PlayFabPlayer player = LoggedIn();
				PlayFabPlayer owner;
				if (Players.TryGetValue(request.CustomId, out owner) && owner != player && !request.ForceLink)
					throw new Failure(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This custom id is linked to another player");
				Players[request.CustomId] = player;
				return new LinkCustomIDResult();
			});
		}

		public static void GetPhotonAuthenticationToken(GetPhotonAuthenticationTokenRequest request, Action<GetPhotonAuthenticationTokenResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				LoggedIn();
				return new GetPhotonAuthenticationTokenResult() { PhotonCustomAuthenticationToken = Guid.NewGuid().ToString("N") };
			});
		}

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
			{
				PlayFabPlayer player = LoggedIn();
				GetPlayerCombinedInfoRequestParams ask = request.InfoRequestParameters;
				GetPlayerCombinedInfoResultPayload payload = new GetPlayerCombinedInfoResultPayload();
				if (ask.GetUserAccountInfo)
				{
					payload.AccountInfo = new UserAccountInfo()
					{
						Created = player.Created,
						TitleInfo = new UserTitleInfo() { DisplayName = player.DisplayName },
					};
				}
				if (ask.GetUserData)
					payload.UserData = Records(player.UserData);
				if (ask.GetUserReadOnlyData)
					payload.UserReadOnlyData = Records(player.ReadOnlyData);
				if (ask.GetUserInventory)
					payload.UserInventory = player.Inventory.Select(Copy).ToList();
				if (ask.GetUserVirtualCurrency)
					payload.UserVirtualCurrency = new Dictionary<string, int>(player.VirtualCurrency);
				if (ask.GetPlayerStatistics)
					payload.PlayerStatistics = player.Statistics.Select(x => new StatisticValue() { StatisticName = x.Key, Value = x.Value }).ToList();
				return new GetPlayerCombinedInfoResult() { InfoResultPayload = payload };
			});
		}

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
				new GetUserInventoryResult() { Inventory = LoggedIn().Inventory.Select(Copy).ToList() });
		}

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
				new GetUserDataResult() { Data = Records(LoggedIn().UserData) });
		}

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				PlayFabPlayer player = LoggedIn();
				if (request.Data != null)
				{
					foreach (KeyValuePair<string, string> entry in request.Data)
						player.UserData[entry.Key] = entry.Value;
				}
				if (request.KeysToRemove != null)
				{
					foreach (string key in request.KeysToRemove)
						player.UserData.Remove(key);
				}
				return new UpdateUserDataResult();
			});
		}

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
			{
				PlayFabPlayer player = LoggedIn();
				// The service also limits display names to between 3 and 25 characters; this stub
				// only checks that a name is given and that no other stored player has it.
				if (string.IsNullOrEmpty(request.DisplayName))
					throw new Failure(PlayFabErrorCode.InvalidParams, "DisplayName is required");
				if (Players.Values.Any(x => x != player && x.DisplayName == request.DisplayName))
					throw new Failure(PlayFabErrorCode.NameNotAvailable, "Name not available");
				player.DisplayName = request.DisplayName;
				return new UpdateUserTitleDisplayNameResult() { DisplayName = player.DisplayName };
			});
		}

		public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				LoggedIn().PushToken = request.DeviceToken;
				return new AndroidDevicePushNotificationRegistrationResult();
			});
		}

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
				new GetTitleDataResult() { Data = new Dictionary<string, string>(Title.TitleData) });
		}

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			// The list is new, but its CatalogItem objects are the title's own. A caller that
			// changes one therefore changes the catalogue that every later call returns, which a
			// response from the service never does.
			Answer(null, resultCallback, errorCallback, () =>
				new GetCatalogItemsResult() { Catalog = new List<CatalogItem>(Title.Catalog) });
		}

		public static void GetTitleNews(GetTitleNewsRequest request, Action<GetTitleNewsResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
				new GetTitleNewsResult() { News = Title.News.Take(request.Count > 0 ? request.Count : 10).ToList() });
		}

		public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			Answer(null, resultCallback, errorCallback, () =>
			{
				PlayFabPlayer player = LoggedIn();
				CatalogItem item = Title.Catalog.Find(x => x.ItemId == request.ItemId);
				if (item == null)
					throw new Failure(PlayFabErrorCode.ItemNotFound, "Item " + request.ItemId + " not found");
				uint price;
				if (item.VirtualCurrencyPrices == null || request.VirtualCurrency == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price) || price != request.Price)
					throw new Failure(PlayFabErrorCode.WrongPrice, "Wrong price for " + request.ItemId);
				int balance;
				player.VirtualCurrency.TryGetValue(request.VirtualCurrency, out balance);
				if (balance < request.Price)
					throw new Failure(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
				player.VirtualCurrency[request.VirtualCurrency] = balance - request.Price;
				if (item.Bundle != null && item.Bundle.BundledVirtualCurrencies != null)
				{
					foreach (KeyValuePair<string, uint> currency in item.Bundle.BundledVirtualCurrencies)
					{
						player.VirtualCurrency.TryGetValue(currency.Key, out balance);
						player.VirtualCurrency[currency.Key] = balance + (int)currency.Value;
					}
				}
				ItemInstance instance = new ItemInstance() { ItemId = item.ItemId, ItemInstanceId = NewId() };
				player.Inventory.Add(instance);
				return new PurchaseItemResult() { Items = new List<ItemInstance>() { Copy(instance) } };
			});
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
			{
				LoggedIn();
				if (!AcceptReceipts)
					throw new Failure(PlayFabErrorCode.InvalidReceipt, "Receipt is not valid");
				return new ValidateGooglePlayPurchaseResult();
			});
		}

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
		{
			Answer(customData, resultCallback, errorCallback, () =>
			{
				LoggedIn();
				Func<JsonObject, object> handler;
				if (!s_cloudScripts.TryGetValue(request.FunctionName, out handler))
				{
					return new ExecuteCloudScriptResult()
					{
						Error = new ScriptExecutionError()
						{
							Error = "CloudScriptNotFound",
							Message = "No function named " + request.FunctionName + " was found to execute",
						},
					};
				}
				JsonObject parameter = (PlayFabSimpleJson.RoundTrip(request.FunctionParameter) as JsonObject) ?? new JsonObject();
				return new ExecuteCloudScriptResult() { FunctionResult = PlayFabSimpleJson.RoundTrip(handler(parameter)) };
			});
		}

		private class Failure : Exception
		{
			public readonly PlayFabErrorCode Code;

			public Failure(PlayFabErrorCode code, string message) : base(message)
			{
				Code = code;
			}
		}

		/// <summary>
		/// Unlike the SDK, whose callbacks wait for a network reply, the handler here runs whole on
		/// a later frame. It sees the players and title as they stand then, not as they were when
		/// the call was made.
		/// </summary>
		private static void Answer<T>(object customData, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<T> handle) where T : PlayFabResultCommon
		{
			EngineHost.Later(() =>
			{
				T result = null;
				PlayFabError error = null;
				try
				{
					result = handle();
				}
				catch (Failure failure)
				{
					error = new PlayFabError() { Error = failure.Code, ErrorMessage = failure.Message, CustomData = customData };
				}
				if (error != null)
				{
					if (errorCallback != null)
						errorCallback(error);
				}
				else
				{
					result.CustomData = customData;
					if (resultCallback != null)
						resultCallback(result);
				}
			});
		}

		private static Failure NoFacebook()
		{
			return new Failure(PlayFabErrorCode.FacebookAPIError, "Facebook sign-in is not available");
		}

		/// <summary>
		/// The SDK throws at once from the calling method when no player is logged in; here the
		/// check runs inside the queued handler, so the caller instead gets a NotAuthenticated
		/// error callback on a later frame.
		/// </summary>
		private static PlayFabPlayer LoggedIn()
		{
			if (CurrentPlayer == null)
				throw new Failure(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
			return CurrentPlayer;
		}

		private static string NewId()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
		}

		private static Dictionary<string, UserDataRecord> Records(Dictionary<string, string> data)
		{
			return data.ToDictionary(x => x.Key, x => new UserDataRecord() { Value = x.Value });
		}

		private static ItemInstance Copy(ItemInstance item)
		{
			return new ItemInstance()
			{
				ItemId = item.ItemId,
				ItemInstanceId = item.ItemInstanceId,
				RemainingUses = item.RemainingUses,
				CustomData = item.CustomData == null ? null : new Dictionary<string, string>(item.CustomData),
			};
		}
	}
}
