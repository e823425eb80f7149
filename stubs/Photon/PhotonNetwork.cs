// Stand-in for Photon PUN 1 (classic), the realtime game-server client: offline. No server is
// reached; JoinRandomRoom makes a local room and RaiseEvent hands the event to local listeners.
using UnityEngine;

public static class PhotonNetwork
{
	public delegate void EventCallback(byte eventCode, object content, int senderId);

	// Local listeners for raised events (the game's own code or a test).
	public static EventCallback OnEventCall;

	public static NetworkingPeer networkingPeer = new NetworkingPeer();

	public static Room room { get; private set; }

	public static bool inRoom
	{
		get { return room != null; }
	}

	public static bool JoinRandomRoom()
	{
		if (room == null)
		{
			room = new Room("offline room");
		}
		return true;
	}

	// The event reaches the listeners on the next frame, as it would come back from the server.
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		EngineHost.Later(() =>
		{
			if (OnEventCall != null)
			{
				OnEventCall(eventCode, eventContent, 1);
			}
		});
		return true;
	}
}
