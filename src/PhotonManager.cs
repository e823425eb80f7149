using UnityEngine;

/// <summary>
/// The game's link to Photon: joins a match room and tells the UI when the connection is slow.
/// </summary>
public class PhotonManager : MonoBehaviour
{
	// Round trip time, in milliseconds, above which the connection counts as poor.
	[SerializeField] private int m_highLatencyThreshold = 400;

	public bool IsHighLatency
	{
		get { return PhotonNetwork.networkingPeer.RoundTripTime > m_highLatencyThreshold; }
	}

	public void JoinRandomRoom()
	{
		if (PhotonNetwork.inRoom)
		{
			return;
		}
		PhotonNetwork.JoinRandomRoom();
	}
}
