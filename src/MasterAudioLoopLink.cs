using DarkTonic.MasterAudio;

/// <summary>
/// Handle on a looping sound started by MasterAudioLink.PlayLoop; does nothing when no sound is
/// playing.
/// </summary>
public class MasterAudioLoopLink
{
	internal SoundGroupVariation m_variation;

	public void SetPitch(float pitch)
	{
		if (m_variation != null)
		{
			m_variation.SetPitch(pitch);
		}
	}

	public void Stop()
	{
		if (m_variation != null)
		{
			m_variation.Stop();
			m_variation = null;
		}
	}
}
