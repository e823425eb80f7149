using System;

/// <summary>
/// A reward earned in a match; m_whatYouDid is the amount achieved (e.g. the points scored).
/// </summary>
[Serializable]
public class RewardInstance
{
	public int m_whatYouDid;
}
