using UnityEngine;

/// <summary>
/// Menu button built from 3D meshes. Its renderers are tinted with its colour, or with the
/// disabled colour while it is disabled.
/// </summary>
public class Button3D : MonoBehaviour
{
	[SerializeField]
	private Renderer[] m_renderers = new Renderer[0];
	[SerializeField]
	private Color m_colour = Color.white;
	[SerializeField]
	private Color m_disabledColour = Color.gray;

	private bool m_isDisabled;

	public bool isDisabled
	{
		get { return m_isDisabled; }
		set
		{
			m_isDisabled = value;
			ApplyColour();
		}
	}

	/// <summary>
	/// Sets the colour the button shows while enabled.
	/// </summary>
	public void ResetColour(Color colour)
	{
		m_colour = colour;
		ApplyColour();
	}

	private void ApplyColour()
	{
		foreach (Renderer r in m_renderers)
		{
			r.material.color = m_isDisabled ? m_disabledColour : m_colour;
		}
	}
}
