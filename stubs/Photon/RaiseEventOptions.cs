// Stand-in for Photon PUN 1 (classic): options for RaiseEvent; offline, none of them changes
// who hears the event.
public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}
