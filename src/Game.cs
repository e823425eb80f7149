using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The match: reaches the AI manager and the camera, looks weapons and upgrades up by id, keeps a
/// pool of reusable instances per prefab, and holds the region-of-interest grid of the map.
/// </summary>
public class Game : MonoBehaviour
{
	private static Game s_instance;

	public static Game Instance
	{
		get { return s_instance; }
	}

	[SerializeField]
	private AIManager m_aiManager;

	[SerializeField]
	private GameCamera m_camera;

	[SerializeField]
	private List<WeaponProperties> m_weapons = new List<WeaponProperties>();

	[SerializeField]
	private List<Upgrade> m_upgrades = new List<Upgrade>();

	/// <summary>
	/// Seconds a self-returning effect stays out before it goes back to its pool.
	/// </summary>
	[SerializeField]
	private float m_selfReturnTime = 3.0f;

	public UIHitDamageMessages m_hitMessage;

	public List<Transform> m_AISpawnersTutorial = new List<Transform>();

	[Header("Region of interest grid")]
	public Vector3 m_ROIOffset;
	public float m_ROISize = 100.0f;
	public Vector2 m_ROICount = new Vector2(1.0f, 1.0f);

	[HideInInspector]
	public int m_bonusTeam = -1;

	private Dictionary<GameObject, List<GameObject>> m_pools = new Dictionary<GameObject, List<GameObject>>();

	void Awake()
	{
		s_instance = this;
	}

	void OnDestroy()
	{
		if (s_instance == this)
			s_instance = null;
	}

	public AIManager AIManager
	{
		get
		{
			if (m_aiManager == null)
				m_aiManager = GetComponentInChildren<AIManager>();
			return m_aiManager;
		}
	}

	public GameCamera Camera
	{
		get { return m_camera; }
	}

	public WeaponProperties GetWeapon(uint crc)
	{
		foreach (WeaponProperties weapon in m_weapons)
		{
			if (weapon.CRC == crc)
				return weapon;
		}
		return null;
	}

	public WeaponProperties GetWeapon(string weaponName)
	{
		foreach (WeaponProperties weapon in m_weapons)
		{
			if (weapon.name == weaponName)
				return weapon;
		}
		return null;
	}

	public Upgrade GetUpgrade(uint crc)
	{
		foreach (Upgrade upgrade in m_upgrades)
		{
			if (upgrade.CRC == crc)
				return upgrade;
		}
		return null;
	}

	/// <summary>
	/// Reuses an inactive instance of the prefab when one is pooled, otherwise makes a new one.
	/// </summary>
	public GameObject PooledInstantiate(GameObject prefab, Transform parent, Vector3 position, Quaternion rotation)
	{
		GameObject instance = null;
		List<GameObject> pool;
		if (m_pools.TryGetValue(prefab, out pool))
		{
			// Pooled objects destroyed meanwhile (e.g. with their old parent) are skipped.
			while (instance == null && pool.Count > 0)
			{
				instance = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);
			}
		}

		if (instance == null)
		{
			instance = Instantiate(prefab, position, rotation, parent);
		}
		else
		{
			instance.transform.SetParent(parent, false);
			instance.transform.position = position;
			instance.transform.rotation = rotation;
		}

		// Prefabs may be kept inactive; what the pool hands out is always active.
		instance.SetActive(true);
		return instance;
	}

	/// <summary>
	/// Deactivates the instance and keeps it for the next PooledInstantiate of the same prefab.
	/// </summary>
	public void PooledDestroy(GameObject prefab, GameObject instance)
	{
		List<GameObject> pool;
		if (!m_pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			m_pools.Add(prefab, pool);
		}

		instance.SetActive(false);
		instance.transform.SetParent(transform, false);
		if (!pool.Contains(instance))
			pool.Add(instance);
	}

	/// <summary>
	/// Spawns an effect from the pool, plays its particles and returns it to the pool after
	/// m_selfReturnTime. A missing prefab spawns nothing.
	/// </summary>
	public void TryPooledInstantiateSelfReturn(Transform prefab, Transform parent, Vector3 position, Quaternion rotation)
	{
		if (prefab == null)
			return;

		GameObject instance = PooledInstantiate(prefab.gameObject, parent, position, rotation);
		foreach (ParticleSystem ps in instance.GetComponentsInChildren<ParticleSystem>())
		{
			ps.Play();
		}
		StartCoroutine(ReturnAfterTime(prefab.gameObject, instance));
	}

	private IEnumerator ReturnAfterTime(GameObject prefab, GameObject instance)
	{
		yield return new WaitForSeconds(m_selfReturnTime);
		if (instance != null)
			PooledDestroy(prefab, instance);
	}
}
