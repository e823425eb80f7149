using System;

/// <summary>
/// A range set in the inspector; Random picks a value within it.
/// </summary>
[Serializable]
public class MinMax
{
	public float Min;
	public float Max;

	public float Random()
	{
		return UnityEngine.Random.Range(Min, Max);
	}
}
