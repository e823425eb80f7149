using UnityEngine;

/// <summary>
/// The 3D showroom behind the menus. m_jazz is the decoration the current screen hands it.
/// </summary>
public class ShowroomController : MonoBehaviour
{
	[HideInInspector]
	public GameObject m_jazz;
}
