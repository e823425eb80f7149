using UnityEngine;

/// <summary>
/// The ring shown round a car that is locked on to; its animations sit on the same object.
/// </summary>
public class TargetRing : MonoBehaviour
{
}
