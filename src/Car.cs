using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A car in the match: the local player's, an AI's or one shown in the menus. It keeps its score,
/// tokens, shield, weapon and upgrades, plays the visual side of hits and force effects on its
/// body springs, probes the ground under its wheels, smashes the props it meets and drives
/// straight ahead once accelerating. There is no driving physics here.
/// </summary>
public class Car : MonoBehaviour
{
	/// <summary>
	/// Stop stands still; Drive accelerates straight ahead.
	/// </summary>
	public enum AIBehaviour
	{
		Stop,
		Drive
	}

	/// <summary>
	/// Photon event sent when a local car smashes a prop; the content is the prop's guid.
	/// </summary>
	public const byte SmashedSmashableEvent = 60;

	private static Car s_localPlayerCar;
	private static List<Car> s_cars = new List<Car>();

	public static Car LocalPlayerCar
	{
		get { return s_localPlayerCar; }
	}

	[Header("Setup")]
	[SerializeField]
	private bool m_isLocalPlayer;
	[SerializeField]
	private bool m_isMonster;
	[SerializeField]
	private bool m_forUI;

	[SerializeField]
	private PropCarSuspension m_suspensionSettings;
	[SerializeField]
	private PropCarVisual m_propVisual;
	[SerializeField]
	private PropCurrency m_propCurrency;

	[Header("Hookups")]
	[SerializeField]
	private Transform m_body;
	[SerializeField]
	private Transform m_bodyMeshColliderHome;
	[SerializeField]
	private TargetRing m_targetRing;
	[SerializeField]
	private WeaponVisual m_weaponVisual;
	[SerializeField]
	private GameObject m_shield;
	[SerializeField]
	private Renderer m_decalRenderer;
	// Front left, front right, back left, back right, as CarWheel.Index.
	[SerializeField]
	private Transform[] m_wheelNodes = new Transform[0];
	[SerializeField]
	private Transform[] m_skidNodes = new Transform[0];
	[SerializeField]
	private Transform[] m_shadowNodes = new Transform[0];

	[Header("Motion")]
	[SerializeField]
	private float m_maxSpeed = 10.0f;
	[SerializeField]
	private float m_acceleration = 5.0f;
	[SerializeField]
	private float m_maxBodyTilt = 10.0f;
	[SerializeField]
	private bool m_inputEnabled = true;

	public CarInstanceDefinition m_carDefinition;
	public WeaponInstance m_currentWeapon;
	[HideInInspector]
	public float m_steerOverride;

	private bool m_isAI;
	private AIBehaviour m_aiBehaviour;
	private bool m_accelerating;
	private float m_speed;
	private bool m_forMaskedUIList;

	private int m_score;
	private int m_tokens;
	private bool m_nextTokenReady;
	private float m_tokenTimer;
	private float m_shieldTime;

	private CarWheel[] m_wheels;
	private CarSpring m_pitchSpring;
	private CarSpring m_rollSpring;
	private ForceEffect m_forceEffect;
	private float m_forceTimer;

	private List<WeaponRocket> m_incomingRockets;
	private List<Upgrade> m_upgrades;
	private Dictionary<Upgrade, float> m_upgradeTimers;

	/// <summary>
	/// Runtime state is made here, not in field initialisers, so that a car cloned from another
	/// never shares it.
	/// </summary>
	void Awake()
	{
		m_pitchSpring = new CarSpring();
		m_rollSpring = new CarSpring();
		m_incomingRockets = new List<WeaponRocket>();
		m_upgrades = new List<Upgrade>();
		m_upgradeTimers = new Dictionary<Upgrade, float>();

		m_wheels = new CarWheel[(int)CarWheel.Index.Max];
		for (int i = 0; i < m_wheels.Length; i++)
		{
			m_wheels[i] = new CarWheel((CarWheel.Index)i, this);
			if (i < m_wheelNodes.Length && i < m_skidNodes.Length && i < m_shadowNodes.Length)
				m_wheels[i].SetNodes(m_wheelNodes[i], m_skidNodes[i], m_shadowNodes[i]);
		}
	}

	/// <summary>
	/// The car marked as the local player becomes LocalPlayerCar before its first Update.
	/// </summary>
	void Start()
	{
		if (m_isLocalPlayer)
			s_localPlayerCar = this;
	}

	/// <summary>
	/// Only active cars take part in targets and leaderboard places.
	/// </summary>
	void OnEnable()
	{
		s_cars.Add(this);
	}

	void OnDisable()
	{
		s_cars.Remove(this);
	}

	void OnDestroy()
	{
		if (s_localPlayerCar == this)
			s_localPlayerCar = null;
	}

	#region State

	/// <summary>
	/// Local cars are simulated here: the local player's and the AI this client created.
	/// </summary>
	public bool IsLocal
	{
		get { return m_isLocalPlayer || m_isAI; }
	}

	public bool IsMonster
	{
		get { return m_isMonster; }
	}

	public bool ForUI
	{
		get { return m_forUI; }
	}

	public bool ForMaskedUIList
	{
		get { return m_forMaskedUIList; }
		set { m_forMaskedUIList = value; }
	}

	public bool InputEnabled
	{
		get { return m_inputEnabled; }
		set { m_inputEnabled = value; }
	}

	public PropCarSuspension SuspensionSettings
	{
		get { return m_suspensionSettings; }
	}

	public PropCarVisual PropVisual
	{
		get { return m_propVisual; }
	}

	public PropCurrency PropCurrency
	{
		get { return m_propCurrency; }
	}

	public Transform BodyMeshColliderHome
	{
		get { return m_bodyMeshColliderHome != null ? m_bodyMeshColliderHome : transform; }
	}

	public TargetRing TargetRing
	{
		get { return m_targetRing; }
	}

	public CarWheel GetWheel(CarWheel.Index index)
	{
		return m_wheels[(int)index];
	}

	public void SetAI(AIBehaviour behaviour)
	{
		m_isAI = true;
		m_aiBehaviour = behaviour;
		if (m_aiBehaviour == AIBehaviour.Drive)
			StartAccelerating();
	}

	public void StartAccelerating()
	{
		m_accelerating = true;
	}

	/// <summary>
	/// Debug teleport to the debug spawner, if the map has one.
	/// </summary>
	public void TeleportToE()
	{
		Transform spawner = PlayerSpawner.GetDebugSpawner();
		if (spawner != null)
		{
			transform.position = spawner.position;
			transform.rotation = spawner.rotation;
			m_speed = 0.0f;
		}
	}

	public void UpdateFromGarageInfo(CarInstanceDefinition definition)
	{
		m_carDefinition = definition;
		SetDecal(definition.m_decal);
	}

	/// <summary>
	/// Shows the decal item at that index on the body; -1 hides it.
	/// </summary>
	public void SetDecal(int index)
	{
		if (m_decalRenderer == null)
			return;

		m_decalRenderer.enabled = index >= 0;
		if (index >= 0)
			m_decalRenderer.material.mainTexture = Bootstrap.Instance.InventoryManager.ItemAtIndex(InventoryManager.ItemGroup.Decals, index).m_texture;
	}

	/// <summary>
	/// Wheel particles play on each wheel; other parts play on the body.
	/// </summary>
	public void PlayEquipParticles(Transform particles, InventoryManager.ItemGroup group)
	{
		if (particles == null)
			return;

		if (group == InventoryManager.ItemGroup.Wheels)
		{
			foreach (CarWheel wheel in m_wheels)
			{
				if (wheel.Node != null)
					Instantiate(particles, wheel.Node.position, wheel.Node.rotation, wheel.Node);
			}
		}
		else
		{
			Transform body = m_body != null ? m_body : transform;
			Instantiate(particles, body.position, body.rotation, body);
		}
	}

	#endregion

	#region Score and tokens

	public void AddScore(int points)
	{
		m_score += points;
	}

	/// <summary>
	/// 1 for the highest score in the match; cars with equal scores share a place.
	/// </summary>
	public int LeaderboardPosition
	{
		get
		{
			int position = 1;
			foreach (Car car in s_cars)
			{
				if (car != this && !car.m_forUI && car.m_score > m_score)
					position++;
			}
			return position;
		}
	}

	public int Tokens
	{
		get { return m_tokens; }
		set { m_tokens = value; }
	}

	/// <summary>
	/// Set after PropCurrency.m_tokenTime seconds; a smash that uses it clears it again.
	/// </summary>
	public bool NextTokenReady
	{
		get { return m_nextTokenReady; }
		set
		{
			m_nextTokenReady = value;
			m_tokenTimer = 0.0f;
		}
	}

	/// <summary>
	/// Tells the room that this car smashed the prop with that guid.
	/// </summary>
	public void SmashedSmashableNetwork(short guid)
	{
		PhotonNetwork.RaiseEvent(SmashedSmashableEvent, guid, true, RaiseEventOptions.Default);
	}

	#endregion

	#region Upgrades and perks

	/// <summary>
	/// An upgrade already held is only added again when stack is set; timed upgrades with a
	/// duration are removed when it runs out.
	/// </summary>
	public void AddUpgrade(Upgrade upgrade, bool stack, bool timed)
	{
		if (!stack && m_upgrades.Contains(upgrade))
			return;

		m_upgrades.Add(upgrade);
		if (timed && upgrade.m_duration > 0.0f)
			m_upgradeTimers[upgrade] = upgrade.m_duration;
	}

	/// <summary>
	/// The value times the multipliers of every held upgrade function for that slot.
	/// </summary>
	public float GetUpgradeMultiplied(int value, Upgrade.UpgradeFunction.Slot slot)
	{
		float result = value;
		foreach (Upgrade upgrade in m_upgrades)
		{
			foreach (Upgrade.UpgradeFunction function in upgrade.m_functions)
			{
				if (function.m_slot == slot)
					result *= function.m_multiplier;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds the values of the car's perk items for that target whose key is the value's key, or
	/// the type id for items that apply to one type only.
	/// </summary>
	public int GetPerkIntValue(int value, PerkDefinition.PerkItem.ApplyTo applyTo, string key, string typeId)
	{
		if (m_carDefinition == null || m_carDefinition.m_perks == null)
			return value;

		foreach (string perkId in m_carDefinition.m_perks)
		{
			PerkDefinition perk = Bootstrap.Instance.InventoryManager.GetPerk(perkId);
			if (perk == null)
				continue;

			foreach (PerkDefinition.PerkItem item in perk.m_perkItems)
			{
				if (item.m_applyTo == applyTo && (item.m_key == key || (!string.IsNullOrEmpty(typeId) && item.m_key == typeId)))
					value += item.m_value;
			}
		}
		return value;
	}

	#endregion

	#region Weapons and hits

	/// <summary>
	/// Equips the weapon of that asset name from the match's weapon list.
	/// </summary>
	public void GiveWeapon(string weaponName)
	{
		WeaponProperties weapon = Game.Instance.GetWeapon(weaponName);
		if (weapon == null)
		{
			Debug.LogWarning("No weapon named " + weaponName);
			return;
		}
		m_currentWeapon = new WeaponInstance(weapon, this, m_weaponVisual);
	}

	/// <summary>
	/// The nearest car within range that is not on this car's team.
	/// </summary>
	public Car ClosestEnemy(float range)
	{
		Car closest = null;
		float closestDistance = range;
		foreach (Car car in s_cars)
		{
			if (car == this || car.m_forUI || (car.Team >= 0 && car.Team == Team))
				continue;

			float distance = Vector3.Distance(transform.position, car.transform.position);
			if (distance <= closestDistance)
			{
				closest = car;
				closestDistance = distance;
			}
		}
		return closest;
	}

	private int Team
	{
		get { return m_carDefinition != null ? m_carDefinition.m_team : -1; }
	}

	public void AddRocket(WeaponRocket rocket)
	{
		m_incomingRockets.Add(rocket);
	}

	public void RemoveRocket(WeaponRocket rocket)
	{
		m_incomingRockets.Remove(rocket);
	}

	public void DeployShield(float time)
	{
		m_shieldTime = time;
		if (m_shield != null)
			m_shield.SetActive(true);
	}

	/// <summary>
	/// Unit vector pointing from the other car to this one.
	/// </summary>
	public Vector3 HitDirectionVectorFrom(Car other)
	{
		return (transform.position - other.transform.position).normalized;
	}

	/// <summary>
	/// Falls from the weapon's maximum at the near distance to nothing beyond the far distance.
	/// </summary>
	public float GetGlobalEffectIntensity(Vector3 position, WeaponProperties weapon)
	{
		float distance = Vector3.Distance(transform.position, position);
		if (distance > weapon.m_cameraGlobalDistance.Max)
			return 0.0f;

		float t = Mathf.InverseLerp(weapon.m_cameraGlobalDistance.Min, weapon.m_cameraGlobalDistance.Max, distance);
		return weapon.m_cameraGlobalIntensityCurve.Evaluate(t) * weapon.m_cameraMaxGlobalIntensity;
	}

	/// <summary>
	/// The visual side of a shot arriving: explosion, kick on the body and the camera when this is
	/// the local player, the hit number when the local player fired it, and the hit sound. The
	/// damage itself is not applied here.
	/// </summary>
	public void DoWeaponVisualHit(WeaponProperties weapon, WeaponInstance.HitType hitType, int damage, Car source, Vector3 point)
	{
		bool shownToPlayer = source != null && source == LocalPlayerCar && Game.Instance != null && Game.Instance.m_hitMessage != null;

		if (hitType == WeaponInstance.HitType.Miss)
		{
			if (shownToPlayer && weapon.m_showMisses)
				Game.Instance.m_hitMessage.CreateMessage(0, hitType, transform, point, true);
			return;
		}

		bool critical = hitType == WeaponInstance.HitType.Critical;
		ForceEffect effect = critical ? weapon.m_hitForceCritEffect : weapon.m_hitForceEffect;
		float intensity = critical ? weapon.m_hitForceCritIntensity : weapon.m_hitForceIntensity;

		if (Game.Instance != null)
			Game.Instance.TryPooledInstantiateSelfReturn(weapon.m_hitExplosion, null, point, Quaternion.identity);

		if (effect != null)
		{
			if (source != null)
				ApplyForceEffect(effect, HitDirectionVectorFrom(source) * intensity);
			else
				ApplyForceEffect(effect, intensity);

			if (this == LocalPlayerCar && Game.Instance != null && Game.Instance.Camera != null)
				Game.Instance.Camera.ApplyForceEffect(effect, intensity);
		}

		if (shownToPlayer)
			Game.Instance.m_hitMessage.CreateMessage(damage, hitType, transform, point, true);

		weapon.m_hitTargetAudioLink.Play(transform, false);
	}

	/// <summary>
	/// Kicks the body springs along the effect's own direction, scaled by intensity.
	/// </summary>
	public void ApplyForceEffect(ForceEffect effect, float intensity)
	{
		if (effect != null)
			Kick(effect, effect.m_direction * intensity);
	}

	/// <summary>
	/// Kicks the body springs along a world direction, e.g. away from the car that fired.
	/// </summary>
	public void ApplyForceEffect(ForceEffect effect, Vector3 direction)
	{
		if (effect != null)
			Kick(effect, Quaternion.Inverse(transform.rotation) * direction);
	}

	/// <summary>
	/// Forward and back tip the pitch spring, sideways the roll spring; the effect's stiffness and
	/// damping factors hold for its time.
	/// </summary>
	private void Kick(ForceEffect effect, Vector3 localDirection)
	{
		if (!effect.m_hasSuspension)
			return;

		m_pitchSpring.OverrideOnce(m_pitchSpring.CurrentValue + localDirection.z * effect.m_suspensionDistance, 0.0f);
		m_rollSpring.OverrideOnce(m_rollSpring.CurrentValue + localDirection.x * effect.m_suspensionDistance, 0.0f);
		m_forceEffect = effect;
		m_forceTimer = effect.m_time;
	}

	#endregion

	/// <summary>
	/// A standing prop that the car meets is smashed along the car's direction of travel.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		Smashable smashable = collision.collider.GetComponentInParent<Smashable>();
		if (smashable != null && smashable.GetSmashedState == Smashable.SmashedState.ALIVE)
			smashable.ThrowObjects(transform.forward, m_speed, this);
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		if (m_shieldTime > 0.0f)
		{
			m_shieldTime -= deltaTime;
			if (m_shieldTime <= 0.0f && m_shield != null)
				m_shield.SetActive(false);
		}

		if (!m_nextTokenReady && m_propCurrency != null)
		{
			m_tokenTimer += deltaTime;
			if (m_tokenTimer >= m_propCurrency.m_tokenTime)
				NextTokenReady = true;
		}

		foreach (Upgrade upgrade in new List<Upgrade>(m_upgradeTimers.Keys))
		{
			m_upgradeTimers[upgrade] -= deltaTime;
			if (m_upgradeTimers[upgrade] <= 0.0f)
			{
				m_upgradeTimers.Remove(upgrade);
				m_upgrades.Remove(upgrade);
			}
		}

		bool driving = m_isAI ? m_aiBehaviour == AIBehaviour.Drive : m_inputEnabled;
		if (m_accelerating && driving)
		{
			m_speed = Mathf.Min(m_maxSpeed, m_speed + m_acceleration * deltaTime);
			transform.position += transform.forward * (m_speed * deltaTime);
		}

		if (m_suspensionSettings != null)
		{
			float stiffness = 1.0f;
			float damping = 1.0f;
			if (m_forceTimer > 0.0f)
			{
				m_forceTimer -= deltaTime;
				stiffness = m_forceEffect.m_stiffnessFactor;
				damping = m_forceEffect.m_dampingFactor;
			}
			m_pitchSpring.Update(m_suspensionSettings.m_pitchStiffness * stiffness, m_suspensionSettings.m_pitchDamping * damping, m_suspensionSettings.m_pitchMass);
			m_rollSpring.Update(m_suspensionSettings.m_rollStiffness * stiffness, m_suspensionSettings.m_rollDamping * damping, m_suspensionSettings.m_rollMass);
			if (m_body != null)
				m_body.localRotation = Quaternion.Euler(m_pitchSpring.CurrentValue * m_maxBodyTilt, 0.0f, -m_rollSpring.CurrentValue * m_maxBodyTilt);

			foreach (CarWheel wheel in m_wheels)
			{
				if (wheel.Node != null)
				{
					wheel.UpdateCollision(m_suspensionSettings.m_gutterHeight);
					wheel.UpdateCollisionVisual(m_suspensionSettings.m_gutterHeight);
				}
			}
		}

		// Front wheels show the steer override, e.g. the fixed 45 degrees of the results screen.
		for (int i = (int)CarWheel.Index.FrontLeft; i <= (int)CarWheel.Index.FrontRight; i++)
		{
			if (m_wheels[i].Node != null)
				m_wheels[i].SetRotation(Quaternion.Euler(0.0f, m_steerOverride, 0.0f));
		}
	}
}
