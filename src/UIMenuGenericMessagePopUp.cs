using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message pop-up: title, heading, body and one button. Its button calls PressButton.
/// </summary>
public class UIMenuGenericMessagePopUp : MonoBehaviour
{
	[SerializeField]
	private Text m_title;
	[SerializeField]
	private Text m_heading;
	[SerializeField]
	private Text m_body;
	[SerializeField]
	private Text m_buttonText;

	// Set when a UIBlockingMessageManager made this pop-up; it is then removed there on dismiss.
	[HideInInspector]
	public UIBlockingMessageManager m_manager;

	private Action m_onButton;
	private Action m_onDismiss;

	public void SetUp(string title, string heading, string body, string button, Action onButton, Action onDismiss)
	{
		m_title.text = title;
		m_heading.text = heading;
		m_body.text = body;
		m_buttonText.text = button;
		m_onButton = onButton;
		m_onDismiss = onDismiss;
	}

	public void PressButton()
	{
		if (m_onButton != null)
			m_onButton();
		Dismiss();
	}

	public void Dismiss()
	{
		if (m_onDismiss != null)
			m_onDismiss();
		if (m_manager != null)
			m_manager.Remove(this);
		else
			gameObject.SetActive(false);
	}
}
