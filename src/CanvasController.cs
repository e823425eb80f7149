using UnityEngine;

/// <summary>
/// One menu canvas; the WallController shows one at a time.
/// </summary>
public class CanvasController : MonoBehaviour
{
}
