using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Container that shows one car in a menu list, with the player's name under it.
/// </summary>
public class UICarSubMenu : MonoBehaviour
{
	//the car is parented here
	[SerializeField]
	public Transform m_carMesh;
	[SerializeField]
	private Text m_nameText;

	public void SetUp(string playerName, bool showName, Vector3 carScale)
	{
		m_nameText.text = playerName;
		m_nameText.gameObject.SetActive(showName);
		m_carMesh.localScale = carScale;
	}
}
