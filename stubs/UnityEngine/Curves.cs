// Stand-in for Unity's engine API (UnityEngine): AnimationCurve (Hermite between keyframes, clamped
// outside them) and Gradient (colour and alpha keys blended linearly).
using System;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;

		public Keyframe(float time, float value) : this(time, value, 0, 0) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time;
			this.value = value;
			this.inTangent = inTangent;
			this.outTangent = outTangent;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_keys;

		public AnimationCurve() : this(new Keyframe[0]) { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_keys.Clone(); }
			set
			{
				m_keys = (Keyframe[])(value ?? new Keyframe[0]).Clone();
				Array.Sort(m_keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length { get { return m_keys.Length; } }

		/// <summary>
		/// Unity also applies the curve's preWrapMode and postWrapMode (such as loop or ping-pong)
		/// and keyframe weights; this stub always clamps to the end values, and its keyframes carry
		/// no weights.
		/// </summary>
		public float Evaluate(float time)
		{
			if (m_keys.Length == 0)
				return 0;
			if (time <= m_keys[0].time)
				return m_keys[0].value;
			if (time >= m_keys[m_keys.Length - 1].time)
				return m_keys[m_keys.Length - 1].value;
			int i = 1;
			while (m_keys[i].time < time)
				i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0 || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * k0.value + (t3 - 2 * t2 + t) * dt * k0.outTangent
				+ (-2 * t3 + 3 * t2) * k1.value + (t3 - t2) * dt * k1.inTangent;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
		GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_colorKeys.Clone(); }
			set { m_colorKeys = (GradientColorKey[])value.Clone(); Array.Sort(m_colorKeys, (a, b) => a.time.CompareTo(b.time)); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_alphaKeys.Clone(); }
			set { m_alphaKeys = (GradientAlphaKey[])value.Clone(); Array.Sort(m_alphaKeys, (a, b) => a.time.CompareTo(b.time)); }
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		/// <summary>
		/// Unity's Gradient also has a mode whose Fixed setting gives stepped colours, and it
		/// allows at most eight colour keys and eight alpha keys; this stub always blends linearly
		/// and takes any number of keys.
		/// </summary>
		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int n = m_colorKeys.Length;
			if (n > 0)
			{
				if (time <= m_colorKeys[0].time)
					c = m_colorKeys[0].color;
				else if (time >= m_colorKeys[n - 1].time)
					c = m_colorKeys[n - 1].color;
				else
				{
					int i = 1;
					while (m_colorKeys[i].time < time)
						i++;
					GradientColorKey k0 = m_colorKeys[i - 1], k1 = m_colorKeys[i];
					c = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
				}
			}
			float alpha = 1;
			n = m_alphaKeys.Length;
			if (n > 0)
			{
				if (time <= m_alphaKeys[0].time)
					alpha = m_alphaKeys[0].alpha;
				else if (time >= m_alphaKeys[n - 1].time)
					alpha = m_alphaKeys[n - 1].alpha;
				else
				{
					int i = 1;
					while (m_alphaKeys[i].time < time)
						i++;
					GradientAlphaKey k0 = m_alphaKeys[i - 1], k1 = m_alphaKeys[i];
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / (k1.time - k0.time));
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
