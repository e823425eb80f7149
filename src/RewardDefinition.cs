/*
 * A ScriptableObject asset type that declares no members of its own.
 */
using UnityEngine;

public class RewardDefinition : ScriptableObject
{
}
