using System;

/// <summary>
/// Game-wide notifications: whoever wants them adds a handler to Listeners.
/// </summary>
public static class GlobalEvents
{
	public enum Events
	{
		PLAYFAB_CONNECTED,
		PLAYFAB_FAILED,
		PLAYFAB_GOT_NEWS,
		PLAYFAB_PHOTON_AUTHENTICATED,
		PLAYFAB_GOT_READONLY_DATA,
		RESET_UI,
	}

	public static event Action<Events> Listeners;

	public static void Invoke(Events e)
	{
		if (Listeners != null)
			Listeners(e);
	}
}
