using UnityEngine;

/// <summary>
/// Switches between the menu canvases, showing one at a time.
/// </summary>
public class WallController : MonoBehaviour
{
	public static WallController instance;

	[SerializeField]
	private CanvasController m_currentMenu;

	void Awake()
	{
		instance = this;
	}

	public void GoToWallByMenu(CanvasController menu)
	{
		if (m_currentMenu != null && m_currentMenu != menu)
			m_currentMenu.gameObject.SetActive(false);
		m_currentMenu = menu;
		menu.gameObject.SetActive(true);
	}
}
