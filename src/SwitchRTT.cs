/*
 * Draws a texture at the screen's top-left with immediate-mode GUI. Once StartAnimating is called,
 * it slides right over m_backToMenuTime seconds by the texture width times a curve, then Disable
 * clears the texture and deactivates the object. Enable resets the timer and animation flag first.
 */
using UnityEngine;

public class SwitchRTT : MonoBehaviour
{

	private bool m_animated = false;

	public Texture2D m_texture;

	public float m_backToMenuTime = 1.0f;
	private float m_currentBackToMenuTime = 0.0f;
	public AnimationCurve m_backToMenuCurve;

	void OnGUI()
	{
		if (m_texture != null)
		{
			float curveValue = 0.0f;
			if (m_animated)
			{
				// For example, a curve value of 0.5 on a 1024-pixel-wide texture shifts it 512
				// pixels right.
				curveValue = m_backToMenuCurve.Evaluate(m_currentBackToMenuTime / m_backToMenuTime) * m_texture.width;
			}

			// A lower depth draws this GUI in front of scripts with higher depth values.
			GUI.depth = -1000;
			GUI.DrawTexture(new Rect(curveValue, 0, m_texture.width, m_texture.height), m_texture);

			// OnGUI runs for several events a frame; the timer moves on once, at the repaint.
			if (m_animated && Event.current.type == EventType.Repaint)
			{
				m_currentBackToMenuTime += Time.deltaTime;

				if (m_currentBackToMenuTime >= m_backToMenuTime)
				{
					Disable();
				}
			}
		}
	}
	public void Enable()
	{
		m_currentBackToMenuTime = 0.0f;
		m_animated = false;
		this.gameObject.SetActive(true);
	}

	public void StartAnimating()
	{
		m_animated = true;
	}

	public void Disable()
	{
		m_texture = null;
		this.gameObject.SetActive(false);
	}
}
