using UnityEngine;

/// <summary>
/// Screen listing what the next level unlocks; laid out in the scene, it has no script behaviour of its own.
/// </summary>
public class UINextLevelUnlocks : MonoBehaviour
{
}
