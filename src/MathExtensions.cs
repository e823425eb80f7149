using UnityEngine;

public static class MathExtensions
{
	/// <summary>
	/// Binary search for the time on curve (between its first and last key) where it reaches
	/// value, to within tolerance. The curve must run one way: rising, or falling when descending
	/// is set.
	/// </summary>
	public static float AnimCurveBinSearch(AnimationCurve curve, bool descending, float value, float tolerance)
	{
		Keyframe[] keys = curve.keys;
		float low = keys[0].time;
		float high = keys[keys.Length - 1].time;
		float mid = (low + high) * 0.5f;
		for (int i = 0; i < 32; i++)
		{
			float v = curve.Evaluate(mid);
			if (Mathf.Abs(v - value) <= tolerance)
				break;
			if ((v < value) != descending)
				low = mid;
			else
				high = mid;
			mid = (low + high) * 0.5f;
		}
		return mid;
	}
}
