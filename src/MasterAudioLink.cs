using System;
using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// A sound picked in the inspector: the MasterAudio sound group to play. An empty group plays
/// nothing.
/// </summary>
[Serializable]
public class MasterAudioLink
{
	[SerializeField] private string m_soundGroup;

	public void Play()
	{
		if (!string.IsNullOrEmpty(m_soundGroup))
		{
			MasterAudio.PlaySound(m_soundGroup);
		}
	}

	/// <summary>
	/// Plays at the source; with follow the sound moves with it, otherwise it stays where the source
	/// was when it started.
	/// </summary>
	public void Play(Transform source, bool follow = true)
	{
		if (string.IsNullOrEmpty(m_soundGroup))
		{
			return;
		}
		if (follow)
		{
			MasterAudio.PlaySound3DFollowTransform(m_soundGroup, source);
		}
		else
		{
			MasterAudio.PlaySound3DAtTransform(m_soundGroup, source);
		}
	}

	/// <summary>
	/// Starts the sound as a loop held by loopLink (created when null), following the source when
	/// one is given; the caller changes its pitch and stops it through loopLink.
	/// </summary>
	public void PlayLoop(Transform source, ref MasterAudioLoopLink loopLink)
	{
		if (loopLink == null)
		{
			loopLink = new MasterAudioLoopLink();
		}
		loopLink.Stop();
		if (string.IsNullOrEmpty(m_soundGroup))
		{
			return;
		}
		loopLink.m_variation = source == null ? MasterAudio.PlaySound(m_soundGroup) : MasterAudio.PlaySound3DFollowTransform(m_soundGroup, source);
	}
}
