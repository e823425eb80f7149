/*
 * A ScriptableObject asset type that also declares no members of its own.
 */
using UnityEngine;

public class RewardList : ScriptableObject
{
}
