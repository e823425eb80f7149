using UnityEngine;

public class CannonDestination : MonoBehaviour
{
	[SerializeField]
	public ShopLaunchSequencer m_shop;

	public Vector3 GetPoint(float t)
	{
		return Vector3.zero;
	}

	void Awake()
	{
	}

	void Start()
	{
		// Drops the point onto the Ground or HigherGround layer by casting down from 10 units above it.
		RaycastHit hit = new RaycastHit();

		Ray ray = new Ray(this.transform.position + new Vector3(0, 10, 0), Vector3.down);
		Physics.Raycast(ray, out hit, float.MaxValue, (1 << Layers.Ground) | (1 << Layers.HigherGround));
		// If the ray hits nothing, hit.point stays zero and the point moves to the world origin.
		transform.position = hit.point;

		if (m_shop != null)
		{
			m_shop.RegisterDestination(this);
		}
		else
		{
			Debug.LogWarning("Cannon destination has no shop!");
		}
	}

	void OnDestroy()
	{
	}
}
