// Stand-in for MasterAudio (DarkTonic.MasterAudio), the audio engine: silent. Every sound asked
// for is kept in Played, so a test can read what was played, where, and whether it was stopped.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public static readonly List<SoundGroupVariation> Played = new List<SoundGroupVariation>();

		public static SoundGroupVariation PlaySound(string sType)
		{
			return Play(sType, null, Vector3.zero);
		}

		public static SoundGroupVariation PlaySound3DAtTransform(string sType, Transform sourceTrans)
		{
			return Play(sType, null, sourceTrans.position);
		}

		public static SoundGroupVariation PlaySound3DFollowTransform(string sType, Transform sourceTrans)
		{
			return Play(sType, sourceTrans, sourceTrans.position);
		}

		private static SoundGroupVariation Play(string sType, Transform follow, Vector3 position)
		{
			SoundGroupVariation variation = new SoundGroupVariation(sType, follow, position);
			Played.Add(variation);
			return variation;
		}
	}
}
