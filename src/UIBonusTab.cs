using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One start-bonus entry on the club selection screen.
/// </summary>
public class UIBonusTab : MonoBehaviour
{
	[SerializeField]
	public Text m_text;
}
