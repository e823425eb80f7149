using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows pop-ups that block the menus underneath. Messages stack: the newest is the current one.
/// </summary>
public class UIBlockingMessageManager : MonoBehaviour
{
	public UIMenuGenericMessagePopUp m_loadingSwirlMessageTemplate;
	public UIMenuGenericMessagePopUp m_gemTutorial;
	[SerializeField]
	private UIMenuGenericMessagePopUp m_genericMessageTemplate;

	private List<UIMenuGenericMessagePopUp> m_messages = new List<UIMenuGenericMessagePopUp>();

	public void CreatePrefilledMessage(UIMenuGenericMessagePopUp template)
	{
		Show(template);
	}

	public void CreateGenericMessage(string title, string heading, string body, string button, Action onButton, Action onDismiss)
	{
		Show(m_genericMessageTemplate).SetUp(title, heading, body, button, onButton, onDismiss);
	}

	/// <summary>
	/// Removes the current message, or every message when all is set.
	/// </summary>
	public void DismissMessage(bool all)
	{
		while (m_messages.Count > 0)
		{
			Remove(m_messages[m_messages.Count - 1]);
			if (!all)
				break;
		}
	}

	public void Remove(UIMenuGenericMessagePopUp message)
	{
		m_messages.Remove(message);
		Destroy(message.gameObject);
	}

	private UIMenuGenericMessagePopUp Show(UIMenuGenericMessagePopUp template)
	{
		UIMenuGenericMessagePopUp message = Instantiate(template, transform, false);
		message.m_manager = this;
		message.gameObject.SetActive(true);
		m_messages.Add(message);
		return message;
	}
}
