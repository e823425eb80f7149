using UnityEngine;

/// <summary>
/// Owns the menu showroom. IsAspectChanging is true while the menus are laid out again for a new
/// aspect, when screens are switched off and on without the player moving.
/// </summary>
public class MenuController : MonoBehaviour
{
	public ShowroomController m_showroomController;

	public bool IsAspectChanging { get; set; }

	/// <summary>
	/// Leaves the showroom: it and the decoration the last screen gave it are hidden.
	/// </summary>
	public void ExitShowroom()
	{
		if (m_showroomController.m_jazz != null)
			m_showroomController.m_jazz.SetActive(false);
		m_showroomController.gameObject.SetActive(false);
	}
}
