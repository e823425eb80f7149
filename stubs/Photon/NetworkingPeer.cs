// Stand-in for Photon PUN 1 (classic): the connection's peer; the round trip time is a value a
// test can set (milliseconds).
public class NetworkingPeer
{
	public int RoundTripTime { get; set; }
}
