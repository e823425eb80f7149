using UnityEngine;

/// <summary>
/// A currency balance label. While GlobalDisableTickUp is set, balance changes show at once
/// instead of counting up.
/// </summary>
public class UICurrencyText : MonoBehaviour
{
	public static bool GlobalDisableTickUp;
}
