using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gun model on a car: the muzzles shots leave from and the parent for muzzle flashes.
/// </summary>
public class WeaponVisual : MonoBehaviour
{
	public List<Transform> m_spawnTransforms = new List<Transform>();
	public Transform m_instantiateFireVisualParent;
}
