// Stand-in for the PlayFab client SDK (PlayFab): title settings, the error passed to error
// callbacks, the error codes, and the Android push plugin (PlayFabGoogleCloudMessaging,
// PlayFabAndroidPlugin). There is no device here: the plugin reports ready, and the push token is
// whatever a test puts in PlayFabGoogleCloudMessaging.DeviceToken (none by default).
using System;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	public enum PlayFabErrorCode
	{
		Unknown,
		InvalidTitleId,
		InvalidParams,
		AccountNotFound,
		NotAuthenticated,
		ItemNotFound,
		WrongPrice,
		InsufficientFunds,
		NameNotAvailable,
		InvalidReceipt,
		ReceiptAlreadyUsed,
		FacebookAPIError,
		AccountAlreadyLinked,
		LinkedAccountAlreadyClaimed,
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public object CustomData;
	}

	public static class PlayFabGoogleCloudMessaging
	{
		public static Action<bool> _RegistrationReadyCallback;
		public static Action<string, string> _RegistrationCallback;

		// The token the device would get from Google; null means the device has no Google account.
		public static string DeviceToken;

		public static void GetToken()
		{
			EngineHost.Later(() =>
			{
				if (_RegistrationCallback != null)
					_RegistrationCallback(DeviceToken, DeviceToken == null ? "No Google account on this device" : null);
			});
		}
	}

	public static class PlayFabAndroidPlugin
	{
		public static void Init(string senderId)
		{
			EngineHost.Later(() =>
			{
				if (PlayFabGoogleCloudMessaging._RegistrationReadyCallback != null)
					PlayFabGoogleCloudMessaging._RegistrationReadyCallback(true);
			});
		}
	}
}
