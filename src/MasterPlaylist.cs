using UnityEngine;

/// <summary>
/// The music player: keeps which playlist is playing.
/// </summary>
public class MasterPlaylist : MonoBehaviour
{
	private string m_currentPlaylist;
	private bool m_loop;
	private float m_startTime;

	/// <summary>
	/// Switches to playlist; the same playlist again carries on unless restart is set.
	/// </summary>
	public void Play(string playlist, bool loop, bool restart)
	{
		if (playlist == m_currentPlaylist && !restart)
			return;
		m_currentPlaylist = playlist;
		m_loop = loop;
		m_startTime = Time.time;
	}
}
