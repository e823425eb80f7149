/*
 * An empty ScriptableObject asset type that declares no fields and no behaviour.
 */
using UnityEngine;

public class PropCarSteering : ScriptableObject
{
}
