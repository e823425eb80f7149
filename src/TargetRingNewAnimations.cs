using UnityEngine;

/// <summary>
/// Animations of the target ring; the arrow marks a shot of the local player still on its way.
/// </summary>
public class TargetRingNewAnimations : MonoBehaviour
{
	[SerializeField]
	private GameObject m_arrowObject;

	public void RemoveArrowObject()
	{
		if (m_arrowObject != null)
			m_arrowObject.SetActive(false);
	}
}
