using UnityEngine;

/// <summary>
/// HUD elements that hit numbers must not cover. A number whose clamped position lies on one of
/// them is pushed out across the nearest edge.
/// The elements share the hit numbers' parent, so their local positions are in the same space.
/// </summary>
public class UIClampHitOverlap : MonoBehaviour
{
	[SerializeField]
	private RectTransform[] m_elements = new RectTransform[0];
	//extra space kept around each element
	[SerializeField]
	private float m_margin;

	public void CheckForOverlap(UIHitNumber hit)
	{
		foreach (RectTransform element in m_elements)
		{
			Vector2 diff = (Vector2)hit.MyDesiredClampedPosition() - (Vector2)element.localPosition;
			float overlapX = element.rect.width * 0.5f + m_margin - Mathf.Abs(diff.x);
			float overlapY = element.rect.height * 0.5f + m_margin - Mathf.Abs(diff.y);
			if (overlapX > 0 && overlapY > 0)
			{
				// Out along the axis that needs the smaller move.
				if (overlapX < overlapY)
				{
					hit.m_offset.x += diff.x < 0 ? -overlapX : overlapX;
				}
				else
				{
					hit.m_offset.y += diff.y < 0 ? -overlapY : overlapY;
				}
			}
		}
	}
}
