using UnityEngine;

/// <summary>
/// One club on the club selection screen: its button, its tags and the team it stands for.
/// </summary>
public class UIClubSelectButton : MonoBehaviour
{
	[SerializeField]
	public Button3D m_button;
	//shown when this club gives the start bonus
	[SerializeField]
	public GameObject m_bonusTag;
	//shown when this club is full and cannot be joined
	[SerializeField]
	public GameObject m_fullTag;
	[SerializeField]
	public TeamProperties m_teamProps;
}
