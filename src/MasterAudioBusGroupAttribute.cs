using System;

/// <summary>
/// Inspector hint on a sound field: only sound groups on these MasterAudio buses are offered.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class MasterAudioBusGroupAttribute : Attribute
{
	public readonly string[] m_busGroups;

	public MasterAudioBusGroupAttribute(params string[] busGroups)
	{
		m_busGroups = busGroups;
	}
}
