using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bonus a car can carry: each function multiplies one slot's values. A duration above zero
/// makes a timed upgrade end after that many seconds.
/// </summary>
public class Upgrade : ScriptableObject
{
	[Serializable]
	public class UpgradeFunction
	{
		public enum Slot
		{
			Score
		}

		public Slot m_slot;
		public float m_multiplier = 1.0f;
	}

	public string m_nameString;
	public float m_duration;
	public List<UpgradeFunction> m_functions = new List<UpgradeFunction>();

	private uint m_crc;

	/// <summary>
	/// Same id scheme as WeaponProperties.CRC: the CRC-32 of the asset name's UTF-16 bytes.
	/// </summary>
	public uint CRC
	{
		get
		{
			if (m_crc == 0)
			{
				byte[] nameBytes = new byte[name.Length * sizeof(char)];
				Buffer.BlockCopy(name.ToCharArray(), 0, nameBytes, 0, nameBytes.Length);
				m_crc = Crc32.Compute(nameBytes);
			}
			return m_crc;
		}
	}
}
