// Stand-in for MasterAudio (DarkTonic.MasterAudio): one playing sound (a variation of a sound
// group); silent, it holds its pitch and whether it is still playing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupVariation
	{
		public SoundGroupVariation(string soundGroup, Transform followTransform, Vector3 position)
		{
			SoundGroup = soundGroup;
			FollowTransform = followTransform;
			Position = position;
			Pitch = 1f;
			IsPlaying = true;
		}

		public string SoundGroup { get; private set; }

		public Transform FollowTransform { get; private set; }

		public Vector3 Position { get; private set; }

		public float Pitch { get; private set; }

		public bool IsPlaying { get; private set; }

		public void SetPitch(float pitch)
		{
			Pitch = pitch;
		}

		public void Stop()
		{
			IsPlaying = false;
		}
	}
}
