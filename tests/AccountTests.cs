using PlayFab;
using UnityEngine;
using Xunit;

public class AccountTests
{
	[Fact]
	public void A1_LogInLoadsTheAccount()
	{
		using (var scene = new Scene())
		{
			int connected = 0;
			System.Action<GlobalEvents.Events> listener = e => connected += e == GlobalEvents.Events.PLAYFAB_CONNECTED ? 1 : 0;
			GlobalEvents.Listeners += listener;
			Bootstrap bootstrap = scene.Bootstrap();
			GlobalEvents.Listeners -= listener;

			Assert.True(bootstrap.PlayfabManager.Connected);
			Assert.Equal(1, connected);
			Assert.Equal(PlayFabClientAPI.Players[PlayerPrefs.GetString("ID")].PlayFabId, bootstrap.PlayfabManager.PlayFabID);
			Assert.Single(bootstrap.InventoryManager.CarList);
		}
	}
}
