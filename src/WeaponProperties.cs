using System;
using UnityEngine;
using System.Linq.Expressions;

#if PHOTON_UNITY_NETWORKING
    using ExitGames.Client.Photon;


#endif

public class WeaponProperties : ScriptableObject
{
	public enum WeaponType
	{
		Projectile,
		HitScan,
		Other
	}

	#region All variables

	public string m_shortName;
	public WeaponType m_weaponType;
	private uint m_crc;

	//-----those weapons types that affect the project position hence speed/position curve and ammo visuals
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public int m_projectileAmmoVisual = 4;

	[Header("Weapon Type Settings")]
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public float m_projectileMaxSpeed; //max speed of visual rockets
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public AnimationCurve m_projectileSpeedCurve; //speed curve of visual rockets
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public float m_projectileSpeedUpTime; // how fast the curve reaches max speed
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public AnimationCurve m_projectileAccuracy; // bound x and y from 0 to 1 to define accuracy
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public float m_projectileAccuracyMaxDist; // max distance to be taken into account based on the player to target distance
	[ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)][SerializeField] public MinMax m_projectileMissDist; // miss air stream distance range from target or near by cars
	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.Projectile, true)] public WeaponRocket m_projectilePrefab; // particle effect of air stream of rockets

	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public float m_setAccuracyMinMissAngle = 3f; //if not using accuracy curve, this is the min shot miss

	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public float m_setAccuracyMaxMissAngle = 10f; // if not using accuracy curve, this is the max shot miss in degrees

	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)] public bool m_pierceObjects; // if true raycast penetrates (freeze ray) until it hits the limit

	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)] public bool m_setAccuracy;

	//these are used by the weapon script to 'correct' the miss angle to take into account the distance between the player and target car
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public AnimationCurve m_setAccuracyToRange; // from a 0 to 1 curve, from min to max distance to target curve
	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)] public float m_setAccuracyToRangeMaxDist; // if beyond this then max miss angle

	//the attacking spread placement within limits of record shots up to a max angle limit
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public float m_attackSpreadMaxAngle = 30f; // absolute max limit of attack spread
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public AnimationCurve m_attackSpreadCurve; // spread curve time vs placement

	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)] public Transform m_visualTracer; //laser tracer game object prefab
	[SerializeField] [ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)] public float m_maxTracerLength = 1.5f; // max tracer starting length
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public AnimationCurve m_tracerXScale; //  if curve use these, other wise min max tracer x scale

	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public float m_tracerHold; //  if not using curve use this min max tracer x scale
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public float m_tracerSpeed = 1.5f; // speed of laser tracer
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public MinMax m_totalMissAngles; // if using the auto accuracy, this is the total miss range based on the player to target distance (and min max to curve)
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public MinMax m_tracerDelay; // offset delay between eachshot tracer and hitblast
	[ConditionalHide("m_weaponType", (int)WeaponType.HitScan, true)][SerializeField] public bool m_playShootEffectEveryTracer;	// debug: to show each tracer fire effect on not
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)][SerializeField] public bool m_fixedTarget;
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)][SerializeField] public Vector2 m_fixedTargetPostion;
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)][SerializeField] public float m_fixedTargetOffsetRange;

	//lock on properties
	[Header("Lock On Properties")]
	[SerializeField] public float m_lockOnRange = 10.0f; //how close player needs to be to gain lock on
	[SerializeField] public float m_lockOnLossRange = 12.0f; // how far until the player loses lock on
	[SerializeField] public float m_warmUpTime = 0.5f; //how long player needs to lock on for
	[SerializeField] public float m_reloadTime = 1.0f; //how long it takes for the player to reload their weapon
	[SerializeField] public float m_remainLockedOnTimeRequirement; //how long player needs to remain locked on for the shot to happen

	[SerializeField] public bool m_damageAppliedOverTime;
	[Header("Attacking Properties")]
	[SerializeField] public int m_damagePerImpact = 10; //damage done with non-critical hit
	[SerializeField] public bool m_randomiseAttacksPerShot; // auto random attacks per shot
	[SerializeField] public int m_attacksPerShot; // amount of attacks per shot
	[SerializeField] [ConditionalHide("m_randomiseAttacksPerShot", true)] public int m_attacksPerShotMax; //if not random this is min max for auto attacks from paint per shot range
	[SerializeField] public float m_delayBetweenAttacks; // auto timed delay between attacks
	[SerializeField] public int m_startingAmmo = 10; // total amount of shots before reload
	[SerializeField] public int m_ammoConsumedPerAttack = 1; // defunct
	[SerializeField] public float m_fireDelay; // the actual delay before weapon auto fires

	[Header("Criticals")]
	[SerializeField] public float m_critChance = 0.1f; // opportunity of random critical
	[SerializeField] public int m_critDamage = 13; // the actual critical damage amount

	[Header("Force Effects")] //effect on a number of scenarios on things like power sliding, visual shake etc
	[SerializeField] public ForceEffect m_fireForceEffect;
	[SerializeField] public ForceEffect m_fireForceEffectIndividual;
	[SerializeField] public ForceEffect m_hitForceEffect;
	[SerializeField] public float m_hitForceIntensity = 1f;
	[SerializeField] public ForceEffect m_hitForceCritEffect;
	[SerializeField] public float m_hitForceCritIntensity = 1f;
	[SerializeField] public ForceEffect m_equipForceEffect;
	[SerializeField] public float m_trackRate = 180f;

	[Header("Force Effects Global")]
	[SerializeField] public ForceEffect m_cameraHitGlobalEffect;
	[SerializeField] public ForceEffect m_cameraMissGlobalEffect;
	[SerializeField] public AnimationCurve m_cameraGlobalIntensityCurve;
	[SerializeField] public float m_cameraMaxGlobalIntensity;
	[SerializeField] public MinMax m_cameraGlobalDistance;

	[Header("Visual")]
	[SerializeField] public Transform m_targetRing; // target ring around the locked on player for reticle style ones
	[SerializeField] public Transform m_visualGun; // weapon prefab
	[SerializeField] public Transform m_hitExplosion; // explosion visual within range where the targetted car is
	[SerializeField] public Transform m_missExplosion; // explosion visual effect for a miss
	[SerializeField] public Transform m_missExplosionWall; // explosion visual effect for a wall miss
	[SerializeField] public Transform m_fireVisual; // muzzle flash prefab
	[SerializeField] public Transform m_nonPlayerCarAmmoMesh; // visual ammo model for non player cars using this gun mechanic
	[SerializeField] public Transform m_instantiateTap;
	[SerializeField] public Transform m_instantiateFireVisual; // fire visual prefab

	[SerializeField] public WeaponTargettingLaser m_aimingObject;
	[SerializeField] public AnimationCurve m_lightIntensity;
	[Header("UI")]
	[SerializeField] public string m_topGetString = string.Empty;
	[SerializeField] public string m_bottomGetString = string.Empty;
	[SerializeField] public string m_topOutOfAmmoString = string.Empty;
	[SerializeField] public string m_bottomOutOfAmmoString = string.Empty;
	[SerializeField] public bool m_showOutOfAmmo = true;
	[SerializeField] public AnimationClip m_warmupAnimation;

	[Header("Animations")]
	[SerializeField] public string m_warmupTrigger = "WarmUp";
	[SerializeField] public string m_fireTrigger = "Fire";
	[SerializeField] public string m_decoupleStateName;


	[Header("SFX Properties")]

	[MasterAudioBusGroup("Combat")]
	[SerializeField] public MasterAudioLink m_equipAudioLink;
	[MasterAudioBusGroup("Combat")]
	[SerializeField] public MasterAudioLink m_deployAudioLink;
	[MasterAudioBusGroup("Combat")]
	[SerializeField] public MasterAudioLink m_fireAudioLink;
	[MasterAudioBusGroup("Combat")]
	[SerializeField] public MasterAudioLink m_hitTargetAudioLink;
	[MasterAudioBusGroup("Interface")]
	[SerializeField] public MasterAudioLink m_outOfAmmoAudioLink;

	// AOE
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)]
	[Header("AOE")]
	[SerializeField] public float m_AOEDistance3Hits;
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)]
	[SerializeField] public float m_AOEDistance2Hits;
	[ConditionalHide("m_weaponType", (int)WeaponType.Other, true)]
	[SerializeField] public float m_AOEDistance1Hits;
	[SerializeField] public float m_AOEVisualDelay = 0.083f;
	[SerializeField] public string m_AOEActiveParamName = string.Empty;

	//physics streaming
	[SerializeField] public bool m_useReloadCurve = true;
	[Header("Physics")]
	[SerializeField] public float m_minCarSlowdown = 1f; // when weapon loaded with rocket, modifies car physics maxspeed, in case it used on a mech type with carry ability
	[SerializeField] public float m_carSlowdownTime = 5f; // how long this physics effect will last
	[SerializeField] public float m_carSpeedWhenCarrying = 1f; // the actual car maxspeed when loaded with projectile rocket

	[SerializeField] public bool m_showMisses = true; // show misses visual fly out fx text
	[SerializeField] public float m_invincibilityTime; // insufficient time damage between multiple laser shot to that car, defunct
	[SerializeField] public Color m_uiColour = Color.red; // weapon symbol colour on hud

	//other weapon properties

	[Header("Other")]
	public int m_tokenCost = 1; // unused cosmetic paint token cost for character based weapon attributes, leave this one.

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
	#endregion
}
