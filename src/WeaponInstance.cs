/*
 * The constructor fills the ammo from the definition's starting value, and each Fire call spends
 * one round, then hands the target and hit roll to a pooled rocket, a pooled tracer or an
 * immediate hit, depending on the weapon type.
 */
using UnityEngine;

/// <summary>
/// The weapon a car holds: its definition and ammo. Firing picks the closest enemy in lock-on
/// range, rolls for a critical, and sends the shot's visual (rocket, tracer or direct hit); the
/// visual applies the hit when it arrives.
/// </summary>
public class WeaponInstance
{
	public enum HitType
	{
		Hit,
		Critical,
		Miss
	}

	private WeaponProperties m_definition;
	private Car m_owner;
	private WeaponVisual m_visual;
	private int m_ammo;

	public WeaponInstance(WeaponProperties definition, Car owner, WeaponVisual visual)
	{
		m_definition = definition;
		m_owner = owner;
		m_visual = visual;
		m_ammo = definition.m_startingAmmo;
	}

	public WeaponProperties Definition
	{
		get { return m_definition; }
	}

	public int Ammo
	{
		get { return m_ammo; }
	}

	public void Fire()
	{
		// With no ammo only the out-of-ammo sound plays; nothing is spent and no visual is sent.
		if (m_ammo <= 0)
		{
			m_definition.m_outOfAmmoAudioLink.Play(m_owner.transform, false);
			return;
		}
		m_ammo--;

		// A null target leaves the shot a Miss with zero damage; rockets and tracers still fly
		// toward missPoint.
		Car target = m_owner.ClosestEnemy(m_definition.m_lockOnRange);
		HitType hitType = HitType.Miss;
		int damage = 0;
		if (target != null)
		{
			// A crit chance of 0.25 makes about one shot in four Critical, dealing m_critDamage
			// instead of m_damagePerImpact; a chance of 0 never crits.
			bool critical = Random.Range(0.0f, 1.0f) < m_definition.m_critChance;
			hitType = critical ? HitType.Critical : HitType.Hit;
			damage = critical ? m_definition.m_critDamage : m_definition.m_damagePerImpact;
		}

		// Shots leave from the visual's first spawn transform when it has one, otherwise from the
		// car.
		Transform muzzle = m_owner.transform;
		if (m_visual != null && m_visual.m_spawnTransforms.Count > 0)
			muzzle = m_visual.m_spawnTransforms[0];

		// A miss aims at the end of lock-on range straight ahead.
		Vector3 missPoint = m_owner.transform.position + m_owner.transform.forward * m_definition.m_lockOnRange;

		switch (m_definition.m_weaponType)
		{
			case WeaponProperties.WeaponType.Projectile:
			{
				WeaponRocket rocket = Game.Instance.PooledInstantiate(m_definition.m_projectilePrefab.gameObject, muzzle, muzzle.position, muzzle.rotation).GetComponent<WeaponRocket>();
				rocket.Setup(m_definition, target, m_owner, target != null ? Vector3.zero : missPoint, hitType, damage, muzzle);
				if (target != null)
					target.AddRocket(rocket);

				// A positive fire delay defers the launch visual; otherwise it plays at once.
				if (m_definition.m_fireDelay > 0.0f)
					rocket.SetDelay(m_definition.m_fireDelay);
				else
					rocket.DoFireVisual();
				break;
			}
			case WeaponProperties.WeaponType.HitScan:
			{
				WeaponTracer tracer = Game.Instance.PooledInstantiate(m_definition.m_visualTracer.gameObject, null, muzzle.position, muzzle.rotation).GetComponent<WeaponTracer>();
				tracer.m_definition = m_definition;
				tracer.m_start = muzzle.position;
				tracer.m_destination = target != null ? target.transform.position : missPoint;
				tracer.m_offset = Vector3.zero;
				tracer.m_target = target;
				tracer.m_hitType = hitType;
				tracer.m_points = damage;
				tracer.m_source = m_owner;
				// The tracer gets the weapon visual only when one of its spawn transforms was used
				// as the muzzle.
				tracer.m_weaponVisualDef = muzzle != m_owner.transform ? m_visual : null;
				tracer.m_index = 0;
				tracer.m_delay = m_definition.m_fireDelay;
				break;
			}
			// Any other weapon type hits at once; with no target it only plays the fire sound.
			default:
			{
				m_definition.m_fireAudioLink.Play(muzzle, false);
				if (target != null)
					target.DoWeaponVisualHit(m_definition, hitType, damage, m_owner, target.transform.position);
				break;
			}
		}
	}
}
