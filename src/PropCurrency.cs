using UnityEngine;

/// <summary>
/// Token tuning asset: how many tokens a car can hold and how long it waits for the next one.
/// </summary>
public class PropCurrency : ScriptableObject
{
	public int m_maxTokens = 3;
	public float m_tokenTime = 10.0f;
}
