using System;
using UnityEngine;

/// <summary>
/// Inspector hint: the field is shown only while the named field(s) are true (or the named int
/// field equals value); hide says whether it is hidden rather than greyed out otherwise.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ConditionalHideAttribute : PropertyAttribute
{
	public string m_sourceField;
	public string m_sourceField2;
	public int m_value;
	public bool m_useValue;
	public bool m_hide;

	public ConditionalHideAttribute(string sourceField, bool hide)
	{
		m_sourceField = sourceField;
		m_hide = hide;
	}

	public ConditionalHideAttribute(string sourceField, string sourceField2, bool hide)
	{
		m_sourceField = sourceField;
		m_sourceField2 = sourceField2;
		m_hide = hide;
	}

	public ConditionalHideAttribute(string sourceField, int value, bool hide)
	{
		m_sourceField = sourceField;
		m_value = value;
		m_useValue = true;
		m_hide = hide;
	}
}
