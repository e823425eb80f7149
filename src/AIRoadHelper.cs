/*
 * Exposes an inspector-set array of float direction values for a road piece and has no behaviour
 * of its own.
 */
using UnityEngine;

public class AIRoadHelper : MonoBehaviour
{
	[SerializeField]
	public float[] m_possibleDirections;
}
