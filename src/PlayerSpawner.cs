/*
 * Keeps every spawn point in a static dictionary, keyed by an ID packed from its position. Each
 * spawner adds itself on Start and removes itself on OnDestroy. Static helpers search that shared
 * registry for the point nearest a position, a debug-flagged point or a random point.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawner : MonoBehaviour
{
	private static Dictionary<int, PlayerSpawner> m_serverLookup = new Dictionary<int, PlayerSpawner>();

	[SerializeField]
	public bool m_isDebugSpawner = false;

	/// <summary>
	/// Packs x and z at 0.1 precision, e.g. (12.34, 5.67) gives 123 * 100000 + 56 = 12300056, so
	/// spots with z under 5000 units either side of zero never collide.
	/// </summary>
	public int GetUniqueID()
	{
		return (int)(transform.position.x * 10) * 100000 + (int)(transform.position.z * 10);
	}

	void Start()
	{
		// Dictionary.Add throws if two spawners pack to the same ID, so the second spawner at the
		// same 0.1-unit spot fails to register.
		m_serverLookup.Add(GetUniqueID(), this);
	}

	public static Vector3 GetClosestPos(Vector3 pos)
	{
		var closestDist = float.MaxValue;
		// With no registered spawners the loop never runs and Vector3.zero is returned.
		var closestPos = Vector3.zero;

		foreach (var s in m_serverLookup)
		{
			if (Vector3.Distance(pos, s.Value.transform.position) < closestDist)
			{
				closestDist = Vector3.Distance(pos, s.Value.transform.position);
				closestPos = s.Value.transform.position;
			}
		}
		return closestPos;
	}

		public static Transform GetDebugSpawner()
	{
		// Returns whichever debug spawner the dictionary enumeration reaches first, or null if
		// none is flagged.
		foreach (var s in m_serverLookup)
		{
				if (s.Value.m_isDebugSpawner)
					return s.Value.transform;
			}

		return null;
	}

	public static Transform GetRandomSpawner()
	{
		// The int overload excludes the max, so the index is 0..Count-1, and the walk counts it
		// down to that entry. For example, with 3 spawners and index 2, the third one enumerated
		// is returned. With none, Range(0, 0) gives 0, the loop is skipped and null is returned.
		var randomIndex = Random.Range(0, m_serverLookup.Count);
		foreach (var s in m_serverLookup)
		{
			if (randomIndex == 0)
				return s.Value.transform;

			--randomIndex;
		}

		return null;
	}

	void OnDestroy()
	{
		m_serverLookup.Remove(GetUniqueID());
	}
}
