/*
 * Acts as a scene-wide registry of smashable props, reached through a static instance set in Awake
 * and cleared in OnDestroy. A prop's index in m_smashables serves as its ID: AssignGuids writes
 * it, and Respawn, MarkGemSpawner and Check look props up by it. It also tracks props marked to
 * drop gems, so ClosestGemDistance can report how near the local car is to one still standing.
 */
using System.Collections.Generic;
using UnityEngine;

//just stores all the smashables and can reset them all localy
public class SmashableMaster : MonoBehaviour
{
	private static SmashableMaster s_instance = null;

	public static SmashableMaster Instance
	{
		get
		{
			return s_instance;
		}
	}

	public void Awake()
	{
		// The most recent Awake wins, and any later OnDestroy empties the instance.
		s_instance = this;
	}

	public void OnDestroy()
	{
		s_instance = null;
	}

	public Smashable[] m_smashables;

	/// <summary>
	/// Must run before IDs are sent or looked up. Empty slots are skipped but still use up their
	/// index, so IDs always match array positions.
	/// </summary>
	public void AssignGuids()
	{
		for (int i = 0; i < m_smashables.Length; i++)
		{
			if (m_smashables[i] != null)
		m_smashables[i].SetUniqueID(i);
		}
	}

	public void Respawn(int index)
	{
		// Out-of-range or empty indexes are ignored.
		if (index >= 0 && index < m_smashables.Length && m_smashables[index] != null)
			m_smashables[index].ResetObject();
	}

	public void RespawnAll()
	{
		for (int i = 0; i < m_smashables.Length; i++)
		{
			if (m_smashables[i] != null)
				m_smashables[i].ResetObject();
		}
	}


	public void MarkGemSpawner(short index)
	{
		if (index < 0 || index >= m_smashables.Length)
		{
			Debug.Log("Trying to respawn smashable " + index + ", but list is " + m_smashables.Length + " items long");
			return;
		}

		if (index >= 0 && index < m_smashables.Length && m_smashables[index] != null)
		{
			m_smashables[index].SetGemSpawner(true);
			// Marking the same prop twice adds it twice. ClearGemMarker removes only one copy, so
			// one entry stays in the list.
			m_gemMarkers.Add(m_smashables[index]);
		}
	}

	private List<Smashable> m_gemMarkers = new List<Smashable>();
	public void ClearGemMarker(Smashable s)
	{
		m_gemMarkers.Remove(s);
	}

	/// <summary>
	/// Returns a squared distance, not a true distance. It returns float.MaxValue when there is no
	/// local car or no marked prop is ALIVE.
	/// </summary>
	public float ClosestGemDistance()
	{
		var closestSqrDistance = float.MaxValue;
		if (Car.LocalPlayerCar != null)
		{
			for (int i = 0; i < m_gemMarkers.Count; ++i)
			{
				if (m_gemMarkers[i].GetSmashedState == Smashable.SmashedState.ALIVE)
				{
					closestSqrDistance = Mathf.Min(closestSqrDistance, (Car.LocalPlayerCar.transform.position - m_gemMarkers[i].transform.position).sqrMagnitude);
				}
			}
		}
		return closestSqrDistance;
	}

	public bool Check(int idx, bool isNull, int roiX, int roiZ, int points)
	{
		if (m_smashables.Length <= idx)
		{
			Debug.LogFormat("Smashable Check : index {0} exceeds array size", idx);
			return false;
		}

		var obj = m_smashables[idx];
		// When either side is empty, the result is true only if the slot's emptiness matches
		// isNull, and no further checks run. Both cases still log the mismatch message.
		if (isNull || obj == null)
		{
			Debug.LogFormat("Smashable Check : empty array index at {0} is mismatched", idx);
			return obj == null == isNull;
		}
			

		// Maps the position to a grid cell clamped to the grid. For example, x 130 with offset 10
		// and size 50 gives 2.4, which truncates to cell 2.
		var x = Mathf.Clamp((int)((obj.transform.position.x - Game.Instance.m_ROIOffset.x) / Game.Instance.m_ROISize), 0, (int)(Game.Instance.m_ROICount.x - 1));
		var z = Mathf.Clamp((int)((obj.transform.position.z - Game.Instance.m_ROIOffset.z) / Game.Instance.m_ROISize), 0, (int)(Game.Instance.m_ROICount.y - 1));

		if (roiX != x || roiZ != z)
		{
			Debug.LogFormat("Smashable Check : roi at index {0} is incorrect", idx);
			return false;
		}

		// The stored base points must equal the expected value exactly.
		if(obj.m_points != points)
		{
			Debug.LogFormat("Smashable Check : points at index {0} is incorrect", idx);
			return false;
		}
		return true;
	}
}
