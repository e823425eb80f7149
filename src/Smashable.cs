/*
 * A breakable prop that cycles through ALIVE, SMASHED, RECOVERING and APPEARING. ThrowObjects
 * smashes it: it hides the mesh and collider, flings and shrinks debris rigidbodies, plays
 * particles and sound, and for a local car awards score, combos and possibly a token or gem
 * collectible. ResetObject later starts ResetObjectInternal, which waits until the prop is off
 * camera unless forced, grows it back along a curve, then re-enables the collider. Its integer ID
 * is assigned from outside, sent over the network on a smash and stamped on gem collectibles.
 */
using System;
using System.Collections;
using UnityEngine;

public class Smashable : MonoBehaviour
{
	#region HookUps

	[SerializeField]
	[Header("Hookups")]
	private Rigidbody[] m_physicsObjects;

	[SerializeField]
	private BoxCollider m_smashableCollider;

	[SerializeField]
	private MeshRenderer m_smashableMesh;

	[SerializeField]
	private GameObject m_smashParticle;

	[SerializeField]
	private Transform m_smashParticleLocation;

	/// <summary>
	/// Offset from the prop's position where the explosion force on the debris is centred.
	/// </summary>
	[SerializeField]
	Vector3 m_explosiveForceLocationVector;

	#endregion

	#region Properties

	[SerializeField]
	[Header("Smashable Properties")]
	public string m_typeId;

	[SerializeField]
	private SmashableProperties m_smashProps;

	[SerializeField]
	public MinMax m_collectibles;

	/// <summary>
	/// Scales the force amount before the hit-force effect is applied to the local player's car.
	/// </summary>
	[SerializeField]
	private float m_collisionImpact;

	/// <summary>
	/// Random keeps whatever the car's NextTokenReady check decided. AlwaysCollectibles and
	/// AlwaysTokens override it for any colliding car.
	/// </summary>
	public enum TokenCollectibleMode { Random, AlwaysCollectibles, AlwaysTokens }
	[SerializeField]
	private TokenCollectibleMode m_tokenCollectibleMode;

	/// <summary>
	/// Base points, before the upgrade multiplier, perk adjustment and leader doubling in
	/// ThrowObjects.
	/// </summary>
	[SerializeField]
	public int m_points;

	#endregion

	public enum SmashedState { ALIVE, SMASHED, RECOVERING, APPEARING }
	private SmashedState m_smashed;

	public SmashedState GetSmashedState
	{
		get { return m_smashed; }
	}

	/// <summary>
	/// Set through SmashableMaster.MarkGemSpawner and cleared when the local player smashes the
	/// prop. Start also clears it, so a mark applied before Start is lost.
	/// </summary>
	private bool m_gemSpawner = false;

	/// <summary>
	/// Fetched lazily in ResetObjectInternal and used only for the camera visibility test.
	/// </summary>
	private MeshRenderer m_renderer;
	/// <summary>
	/// Captured at smash time from the main mesh. ScaleDebris switches every debris piece back to
	/// it after the white flash.
	/// </summary>
	private Material m_originalMaterial;

	public bool AllowsRewards
	{
		get { return m_smashProps.m_allowRewards; }
	}

	public int PointsToAward
	{
		get { return m_points; }
	}

	void Start()
	{
		m_gemSpawner = false;
	}

	/// <summary>
	/// Called with the colliding car after the prop is hidden, including for UI cars and props that
	/// give no rewards.
	/// </summary>
	[HideInInspector]
	public Action<Car> SmashCallback;

	[HideInInspector]
	public Action RespawnCallback;

	[MasterAudioBusGroup(new[] { "Smashable" })]
	[SerializeField]
	private MasterAudioLink m_audioLink = new MasterAudioLink();

	//----SERVER FUNCTIONS---//
	private int m_guid = 0;
	/// <summary>
	/// AssignGuids sets this ID to the prop's index in SmashableMaster. ThrowObjects narrows it to
	/// short for the network call.
	/// </summary>
	public void SetUniqueID(int guid)
	{
		m_guid = guid;
	}

	public int GetUniqueID()
	{
		return m_guid;
	}

	public void SetGemSpawner(bool isGemSpawner)
	{
		m_gemSpawner = isGemSpawner;
	}

	//actually smash the debris, when the car hits it
	public void ThrowObjects(Vector3 forceDirection, float forceAmount, Car collidingCar)
	{
		// The state changes and any running recovery is stopped before the early return below.
		// That return leaves the prop visible and collidable but marked SMASHED.
		m_smashed = SmashedState.SMASHED;
		StopCoroutine("ResetObjectInternal");

		if (collidingCar == null || Car.LocalPlayerCar == null)
			return;

		if (collidingCar.IsLocal)
		{
			// The network report comes only from the client that owns the car, and only for props
			// that allow rewards.
			if (m_smashProps.m_allowRewards)
				collidingCar.SmashedSmashableNetwork((short)m_guid);

			if (collidingCar == Car.LocalPlayerCar)
			{
				// Combos are keyed by this object's instance ID, both the generic smashable combo
				// and one per type ID.
				Bootstrap.Instance.ComboManager.AddCombo("smashable", gameObject.GetInstanceID(), 1);
				if(!string.IsNullOrEmpty(m_typeId))
					Bootstrap.Instance.ComboManager.AddCombo(m_typeId, gameObject.GetInstanceID(), 1);
			}
		}

		m_originalMaterial = m_smashableMesh.sharedMaterial;
		m_smashableCollider.enabled = false;
    
		// When the local car is flagged ForUI, the particle is instantiated as a child of the
		// particle location. Otherwise it comes from Game's pool at that position.
		if (Car.LocalPlayerCar.ForUI)
		{
				Instantiate(m_smashParticle.gameObject, m_smashParticleLocation, false);
		}
		else
		{
            Game.Instance.TryPooledInstantiateSelfReturn(m_smashParticle.transform, null, m_smashParticleLocation.position, Quaternion.identity);
		}

		if (collidingCar == Car.LocalPlayerCar)
		{
			m_smashProps.m_hitForceEffect.Apply(collidingCar, forceAmount * m_collisionImpact);
		}

		foreach (Rigidbody debris in m_physicsObjects)
		{
			debris.gameObject.SetActive(true);

			// Each piece gets its own random force scale, direction jitter and spin. Jitter is
			// added to forceDirection before scaling. For example, direction (0,0,1) with jitter
			// (0.2,-0.1,0.3) and debrisForce 50 pushes with (10,-5,65).
			float debrisForce = forceAmount * m_smashProps.m_debrisDirectionForceMultiplier.Random();
			Vector3 debrisDirection = new Vector3(m_smashProps.m_debrisDirectionJitter.Random(),
				m_smashProps.m_debrisDirectionJitter.Random(),
				m_smashProps.m_debrisDirectionJitter.Random());

			debrisDirection += forceDirection;

			debris.AddTorque(m_smashProps.m_rotationJitter.Random(),
				m_smashProps.m_rotationJitter.Random(),
				m_smashProps.m_rotationJitter.Random());

			debris.AddForce(debrisForce * debrisDirection);
			debris.AddExplosionForce(m_smashProps.m_explosiveForce.Random(), m_explosiveForceLocationVector + transform.position, m_smashProps.m_explosiveForceRadius);

			StartCoroutine(ScaleDebris(debris));
		}

		// Child objects of the mesh are hidden too. ResetObjectInternal and ResetForUI reactivate
		// them.
		m_smashableMesh.enabled = false;
		foreach (Transform t in m_smashableMesh.transform)
			t.gameObject.SetActive(false);

		m_audioLink.Play(transform);

		if (SmashCallback != null)
			SmashCallback(collidingCar);

		// Past this point only reward logic runs, so UI cars and props without rewards stop after
		// the visuals and callback.
		if (Car.LocalPlayerCar.ForUI || !m_smashProps.m_allowRewards)
			return;

		bool createdToken = false;
		// A token is due only for the local player, below the token cap and with NextTokenReady
		// set. The mode below may then override this.
		if (collidingCar == Car.LocalPlayerCar && collidingCar.Tokens < collidingCar.PropCurrency.m_maxTokens)
			createdToken = collidingCar.NextTokenReady;

		if (m_tokenCollectibleMode == TokenCollectibleMode.AlwaysCollectibles)
			createdToken = false;
		else if (m_tokenCollectibleMode == TokenCollectibleMode.AlwaysTokens)
			createdToken = true;

		if (collidingCar.IsLocal)
		{
					// Points go through the score upgrade, then the perk adjustment for this type
					// ID. The leader's points are then doubled. For example, if those steps leave
					// 15, position 1 scores 30.
					int pointsToAward = (int)collidingCar.GetUpgradeMultiplied(m_points, Upgrade.UpgradeFunction.Slot.Score);
					pointsToAward = collidingCar.GetPerkIntValue(pointsToAward, PerkDefinition.PerkItem.ApplyTo.Smashables, "Points", m_typeId);
					if (pointsToAward > 0)
					{
						if (collidingCar.LeaderboardPosition == 1)
							pointsToAward *= 2;

						collidingCar.AddScore(pointsToAward);
		      if (collidingCar == Car.LocalPlayerCar)
		      {
						  Game.Instance.m_hitMessage.CreateMessage(pointsToAward, WeaponInstance.HitType.Hit, Car.LocalPlayerCar.transform, Vector3.zero, false);
		        Bootstrap.Instance.ComboManager.AddCombo("smashPoints", gameObject.GetInstanceID(), pointsToAward);
		      }
    		}

			// A gem drops once: the flag is cleared and the marker removed, so ClosestGemDistance
			// stops counting this prop.
			if (collidingCar == Car.LocalPlayerCar && m_gemSpawner)
			{
				m_gemSpawner = false;
				SmashableMaster.Instance.ClearGemMarker(this);

				var collectible = Game.Instance.PooledInstantiate(m_smashProps.m_gemProps.m_collectiblePrefab.gameObject, m_smashParticleLocation, m_smashParticleLocation.position, m_smashParticleLocation.rotation).GetComponent<Collectible>();
				collectible.SetUpCollectible(collidingCar, forceDirection, m_smashProps.m_gemProps, false, m_smashProps.m_gemProps.m_collectiblePrefab.gameObject);
				// Local scale is set to the inverse of this prop's parent scale on each axis. For
				// example, parent scale (2,2,4) gives (0.5,0.5,0.25), so the prop must have a
				// parent here.
				collectible.transform.localScale = new Vector3(1.0f / this.transform.parent.localScale.x,
															   1.0f / this.transform.parent.localScale.y,
															   1.0f / this.transform.parent.localScale.z);

				collectible.m_isForToken = false;
				// Ties the gem collectible to this prop's ID.
				collectible.m_smashableIndex = m_guid;

				if (m_smashProps.m_gemEffect != null)
				{
                    Game.Instance.TryPooledInstantiateSelfReturn(m_smashProps.m_gemEffect, null, transform.position, m_smashProps.m_gemEffect.rotation);
				}
			}
		}

		//spawn a token
		if (createdToken)
		{
			// The token goes to whichever car smashed the prop. Clearing NextTokenReady means the
			// car's next token must come due again.
			var collectible = Game.Instance.PooledInstantiate(m_smashProps.m_tokenProps.m_collectiblePrefab.gameObject, m_smashParticleLocation, m_smashParticleLocation.position, m_smashParticleLocation.rotation).GetComponent<Collectible>();
			collectible.SetUpCollectible(collidingCar, forceDirection, m_smashProps.m_tokenProps, false, m_smashProps.m_tokenProps.m_collectiblePrefab.gameObject);
			collectible.transform.localScale = new Vector3(1.0f / this.transform.parent.localScale.x,
														   1.0f / this.transform.parent.localScale.y,
														   1.0f / this.transform.parent.localScale.z);

			collectible.m_isForToken = true;

			if (m_smashProps.m_tokenEffect != null)
			{
                Game.Instance.TryPooledInstantiateSelfReturn(m_smashProps.m_tokenEffect, null, transform.position, m_smashProps.m_tokenEffect.rotation);
			}
      
			collidingCar.NextTokenReady = false;
		}

	}

	/// <summary>
	/// Runs for each debris piece for a random duration. It uses the white flash material for the
	/// first m_whiteFlashTime seconds and the original material after that, while a curve drives
	/// the scale between zero and the start size. At the end it hides the piece and restores its
	/// local transform and velocities, so the next smash can throw it again.
	/// </summary>
	private IEnumerator ScaleDebris(Rigidbody debris)
	{
		float timer = 0;
		float debrisTime = m_smashProps.m_debrisTime.Random();
		Vector3 startScale = debris.transform.localScale;
		Quaternion startRotation = debris.transform.localRotation;
		Vector3 startPosition = debris.transform.localPosition;
		MeshRenderer meshRenderer = debris.gameObject.GetComponent<MeshRenderer>();

		while (timer < debrisTime)
		{
			if (timer < m_smashProps.m_whiteFlashTime && meshRenderer.sharedMaterial != m_smashProps.m_whiteFlashMaterial)
			{
				meshRenderer.sharedMaterial = m_smashProps.m_whiteFlashMaterial;
			}
			else if (timer > m_smashProps.m_whiteFlashTime && meshRenderer.sharedMaterial != m_originalMaterial)
			{
				meshRenderer.sharedMaterial = m_originalMaterial;
			}

			// The curve is sampled at the fraction of time elapsed. For example, 0.5 s into 2 s
			// samples it at 0.25, and a value of 1 means full size.
			debris.transform.localScale = Vector3.Lerp(Vector3.zero, startScale, m_smashProps.m_debrisScale.Evaluate(timer / debrisTime));
			timer += Time.deltaTime;
			yield return null;
		}
		debris.gameObject.SetActive(false);
		debris.transform.localScale = startScale;
		debris.transform.localRotation = startRotation;
		debris.transform.localPosition = startPosition;
		debris.velocity = Vector3.zero;
		debris.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Only a SMASHED prop starts recovery. Calls in any other state do nothing, so repeated
	/// requests never restart a running recovery.
	/// </summary>
	public void ResetObject(bool force = false)
	{
		if (m_smashed != SmashedState.SMASHED)
			return;

		m_smashed = SmashedState.RECOVERING;
		// Started by name so that ThrowObjects can stop it with the same name if the prop is hit
		// again mid-recovery.
		StartCoroutine("ResetObjectInternal", force);
	}

	private IEnumerator ResetObjectInternal(bool force)
	{
		float timer = 0;

		if (m_renderer == null)
			m_renderer = GetComponent<MeshRenderer>();

		// Unless forced, it checks every 4 seconds whether the renderer's bounds are inside the
		// game camera's frustum, and only continues once they are not.
		if (!force)
		{
		while (true)
		{
			Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Game.Instance.Camera.Camera);
			if (GeometryUtility.TestPlanesAABB(planes, m_renderer.bounds))
			{
				yield return new WaitForSeconds(4.0f);
			}
			else
			{
				break;
			}
		}
		}

		m_smashed = SmashedState.APPEARING;

		if (RespawnCallback != null)
			RespawnCallback();
		// Captures the full-size scale, then grows from zero along the respawn curve.
		// LerpUnclamped lets curve values above 1 overshoot the full size.
		Vector3 startScale = transform.localScale;
		m_smashableMesh.enabled = true;

		foreach (Transform t in m_smashableMesh.transform)
			t.gameObject.SetActive(true);

		while (timer < m_smashProps.m_respawnAnimationTime)
		{
			transform.localScale = Vector3.LerpUnclamped(Vector3.zero, startScale, m_smashProps.m_respawnScale.Evaluate(timer / m_smashProps.m_respawnAnimationTime));
			timer += Time.deltaTime;
			yield return null;
		}

		// Snaps to full size, because the loop can stop with the curve short of its final value.
		transform.localScale = startScale;

		// Enabling the collider after done coroutine. Causes some errors with collectible gems hitting the half scale collider.
		m_smashableCollider.enabled = true;

		m_smashed = SmashedState.ALIVE;
	}

	/// <summary>
	/// Restores the prop at once, with no visibility wait, no animation and no check of the current
	/// state.
	/// </summary>
	public void ResetForUI()
	{
		Vector3 startScale = transform.localScale;
		m_smashableMesh.enabled = true;

		foreach (Transform t in m_smashableMesh.transform)
			t.gameObject.SetActive(true);

		transform.localScale = startScale;

		m_smashableCollider.enabled = true;

		m_smashed = SmashedState.ALIVE;
	}
}
