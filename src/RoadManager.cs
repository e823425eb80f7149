/*
 * On Start, builds flat road segments from the children of m_roadInfo whose names start with
 * Road_. Each segment runs from that node to its single child, and the child's name becomes the
 * road name. GetRoadName and GetCorrectionAngle then test a world position and heading against
 * every segment within a distance. They treat a road as matching in either travel direction, and
 * return the best road's name or a heading to snap to.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadManager : MonoBehaviour
{
	[SerializeField]
	private Transform m_roadInfo;

	private List<LineSegment2D> m_roads = new List<LineSegment2D>();
	/// <summary>
	/// Parallel to m_roads, so index i names segment i. GetRoadName depends on both lists staying
	/// in step.
	/// </summary>
	private List<string> m_roadNames = new List<string>();

	void Start()
	{
		if (m_roadInfo == null)
			return;

		for (int i = 0; i < m_roadInfo.childCount; i++)
		{
			var t = m_roadInfo.GetChild(i);
			if (!t.name.StartsWith("Road_"))
				continue;

			// Nodes with zero or several children are skipped with an error, so no segment or name
			// is added for them.
			if (t.childCount != 1)
			{
				Debug.LogError("Node " + t.name + " is a road but has " + t.childCount + " children!");
				continue;
			}

			// Only x and z are kept, so segments lie on the ground plane and height is ignored.
			var a = new Vector2(t.position.x, t.position.z);
			var b = new Vector2(t.GetChild(0).position.x, t.GetChild(0).position.z);

			m_roads.Add(new LineSegment2D(a, b));
			m_roadNames.Add(t.GetChild(0).name);
		}
	}

	public string GetRoadName(Vector3 position, float angle, float maxDistance)
	{
		// Stays empty if no road lies within maxDistance.
		string bestName = string.Empty;
		var bestAngleDiff = float.MaxValue;
		var pos = new Vector2(position.x, position.z);

		var idx = 0;
		foreach (var road in m_roads)
		{
			var p = GeometryExtensions.ClosestPointOnLine(road.a, road.b, pos);
			if ((pos - p).magnitude > maxDistance)
			{
				++idx;
				continue;
			}

			// Each road is tried against the heading and its reverse. For example, heading 10 on a
			// road at angle 190 scores 0 through the +180 test.
			var diff = Mathf.DeltaAngle(road.angle, angle);
			if (Mathf.Abs(diff) < bestAngleDiff)
			{
				bestAngleDiff = Mathf.Abs(diff);
				bestName = m_roadNames[idx];
			}

			diff = Mathf.DeltaAngle(road.angle, angle + 180);
			if (Mathf.Abs(diff) < bestAngleDiff)
			{
				bestAngleDiff = Mathf.Abs(diff);
				bestName = m_roadNames[idx];
			}

			++idx;
		}

		return bestName;
	}

	public float GetCorrectionAngle(Vector3 position, float angle, float maxDistance, float maxAngle)
	{
		var bestHeading = float.MaxValue;
		var bestAngleDiff = float.MaxValue;
		// Squared once, so the loop can compare against sqrMagnitude without a square root.
		maxDistance *= maxDistance;

		var pos = new Vector2(position.x, position.z);

		for (var i = 0; i < m_roads.Count; i++)
		{
			var road = m_roads[i];

			var p = GeometryExtensions.ClosestPointOnLine(road.a, road.b, road.BANorm, road.Distance, pos);
			if ((pos - p).sqrMagnitude > maxDistance)
				continue;

			var diff = Mathf.Abs(Mathf.DeltaAngle(road.angle, angle));
			// The reverse direction is only tried when the forward test fails. A road must be
			// within maxAngle one way or the other to count.
			if (diff < maxAngle && diff < bestAngleDiff)
			{
				bestAngleDiff = diff;
				bestHeading = road.angle;
			}
			else
			{
				diff = Mathf.Abs(Mathf.DeltaAngle(road.angle, angle + 180));
				if (diff < maxAngle && diff < bestAngleDiff)
				{
					bestAngleDiff = diff;
					// The reverse heading can drop below zero, which is corrected after the loop.
					bestHeading = road.angle - 180;
				}
			}
		}

		// float.MaxValue means no road qualified, and it is returned unchanged for the caller to
		// detect.
		if (bestHeading != float.MaxValue)
		{
			// Only one wrap is applied. For example, road.angle 90 matched in reverse gives -90,
			// which becomes 270.
			if (bestHeading < 0)
				bestHeading += 360;
			else if (bestHeading > 360)
				bestHeading -= 360;
		}

		return bestHeading;
	}
}
