/*
 * Spawns floating damage numbers by cloning an inactive template and runs one coroutine per number
 * to animate it. Each coroutine picks a regular, critical or miss style, places the number in
 * canvas space over its target, and then scales, fades and moves it every frame until its timer
 * runs out. Running numbers share m_hitPositions, so each one can push away from its nearest
 * neighbour and be kept clear of UI elements. Disabling the object stops the coroutines, so
 * OnEnable destroys the numbers they left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIHitDamageMessages : MonoBehaviour {

	[Header("Template Set Up")]
	[SerializeField]
	UIHitNumber m_template;
	[SerializeField]
	RectTransform m_canvas;
	[SerializeField]
	bool m_isKilledMessage = false;

	[SerializeField]
	[Header("Spread Settings")]
	float m_startPositionJitter;
	[SerializeField]
	float m_minDistForSpread;
	[SerializeField]
	float m_moveAwayFactor;
	[SerializeField]
	float m_moveAwayFriction;
	[SerializeField]
	float m_minDistanceFromEdge;
	[SerializeField]
	GameObject m_crownHitObject;

	[SerializeField]
	UIClampHitOverlap m_uiElementsToAvoid;

	[SerializeField][Header("Debug Transforms")]
	Transform[] _debugTransforms;

	/// <summary>
	/// Shared by all running ShowDamage coroutines: each adds its number when it starts and removes
	/// it when it ends, so the spread step sees every visible number.
	/// </summary>
	List<UIHitNumber> m_hitPositions = new List<UIHitNumber>();


	[SerializeField][Header("Common")]
	AnimationCurve m_damageToScaleCurve;

	[SerializeField][Header("Regular Hit")]
	float m_regularScale;
	[SerializeField]
	AnimationCurve m_regularCurve;
	[SerializeField]
	Vector3 m_regularMoveDistance;
	[SerializeField]
	AnimationCurve m_regularMoveCurve;
	[SerializeField]
	AnimationCurve m_regularAlpha;
	[SerializeField]
	MinMax m_regularTime;

	[SerializeField][Header("Critical Hit")]
	float m_critScale;
	[SerializeField]
	AnimationCurve m_critCurve;
	[SerializeField]
	Vector3 m_critMoveDistance;
	[SerializeField]
	AnimationCurve m_critMoveCurve;
	[SerializeField]
	AnimationCurve m_critAlpha;
	[SerializeField]
	MinMax m_critTime;
	[SerializeField]
	Color m_critColour;

	[Header("Miss")]
	[SerializeField]
	float m_missScale;
	[SerializeField]
	AnimationCurve m_missCurve;
	[SerializeField]
	Vector3 m_missMoveDistance;
	[SerializeField]
	AnimationCurve m_missMoveCurve;
	[SerializeField]
	AnimationCurve m_missAlpha;
	[SerializeField]
	MinMax m_missTime;
	[SerializeField]
	Color m_missColour;
	[SerializeField]
	string m_missLocalisation;

	void OnEnable() {
		// The template stays inactive so only clones are ever shown.
		m_template.gameObject.SetActive(false);
		// Numbers whose coroutines stopped when this was disabled are removed.
		foreach (UIHitNumber number in m_hitPositions) {
			Destroy(number.gameObject);
		}
		// Clearing after the loop keeps the list from holding destroyed numbers.
		m_hitPositions.Clear();
	}

	public void CreateMessage(int damage, WeaponInstance.HitType hitType) {
		// The clone is parented here with its world position kept, and ShowDamage activates it
		// only after placing it.
		UIHitNumber instance = Instantiate(m_template, transform, true);
		instance.m_damage.text = damage.ToString();

		if (hitType == WeaponInstance.HitType.Miss) {
			instance.m_damage.text = I2.Loc.ScriptLocalization.Get(m_missLocalisation);
		}

		// This overload tracks the first debug transform, so _debugTransforms needs at least one
		// entry.
		StartCoroutine(ShowDamage(instance, hitType, _debugTransforms[0], Vector3.zero, damage, false));
	}

	public void CreateMessage(int damage, WeaponInstance.HitType hitType, Transform target, Vector3 targetPosition, bool isWeaponHit) {
		UIHitNumber instance = Instantiate(m_template, transform, true);
		// Killed messages get a plus sign, so 25 shows as "+25"; a miss then overwrites either
		// text with the localised miss string.
		if (!m_isKilledMessage) {
			instance.m_damage.text = damage.ToString();
		} else {
			instance.m_damage.text = "+" + damage.ToString();
		}
		if (hitType == WeaponInstance.HitType.Miss) {
			instance.m_damage.text = I2.Loc.ScriptLocalization.Get(m_missLocalisation);
		}

		StartCoroutine(ShowDamage(instance, hitType, target, targetPosition, damage, isWeaponHit));
	}

	IEnumerator ShowDamage(UIHitNumber hitNumber, WeaponInstance.HitType hitType, Transform transformToTrack, Vector3 targetPosition, int damage, bool isWeaponHit) {
		float messageTimer = 0;
		// Regular style is the default. Crit or miss replaces it, and a weapon hit then forces
		// crit timing, curves and movement while keeping the colour chosen so far.
		float messageTime = m_regularTime.Random();

		float scale = m_regularScale;
		AnimationCurve scaleCurve = m_regularCurve;
		AnimationCurve moveCurve = m_regularMoveCurve;
		AnimationCurve alphaCurve = m_regularAlpha;
		Vector3 movement = m_regularMoveDistance;
		Color col = Color.white;

		//Crit hits
		if (hitType == WeaponInstance.HitType.Critical) {
			scale = m_critScale;
			messageTime = m_critTime.Random();
			scaleCurve = m_critCurve;
			moveCurve = m_critMoveCurve;
			alphaCurve = m_critAlpha;
			movement = m_critMoveDistance;
			col = m_critColour;
			//Miss Hits, Dodged
		} else if (hitType == WeaponInstance.HitType.Miss) {
			scale = m_missScale;
			messageTime = m_missTime.Random();
			scaleCurve = m_missCurve;
			moveCurve = m_missMoveCurve;
			alphaCurve = m_missAlpha;
			movement = m_missMoveDistance;
			col = m_missColour;
		}

		//Make weapon hit messages big
		if (isWeaponHit) {
			scale = m_critScale;
			messageTime = m_critTime.Random();
			scaleCurve = m_critCurve;
			moveCurve = m_critMoveCurve;
			alphaCurve = m_critAlpha;
			movement = m_critMoveDistance;
		} else if (Car.LocalPlayerCar.LeaderboardPosition == 1) {
			col = new Color(255 / 255f, 255 / 255f, 0.45f, 1);
			m_crownHitObject.SetActive(true);
		}

		//Setup the object to track
		Vector3 position = transformToTrack != null ? transformToTrack.position : targetPosition;

		hitNumber.gameObject.SetActive(true);
		// Viewport coordinates run from 0 to 1, so multiplying by the canvas size gives canvas
		// units, e.g. viewport (0.5, 0.25) on a 1920 by 1080 canvas gives (960, 270).
		hitNumber.m_desiredPos = new Vector3(Camera.main.WorldToViewportPoint(position).x * m_canvas.rect.width, Camera.main.WorldToViewportPoint(position).y * m_canvas.rect.height);
		hitNumber.m_offset.x += UnityEngine.Random.Range(-m_startPositionJitter, m_startPositionJitter);
		hitNumber.m_offset.y += UnityEngine.Random.Range(-m_startPositionJitter, m_startPositionJitter);

		if (transformToTrack == Car.LocalPlayerCar.transform) {
			hitNumber.m_offset.y += 80; //above head a bit
		}

		//Add to our shared spread list
		m_hitPositions.Add(hitNumber);
		hitNumber.m_transformPos = transformToTrack;
		// m_finalPosition is set once here from the clamped starting position.
		hitNumber.m_finalPosition = hitNumber.MyDesiredClampedPosition();

		Vector2 spreadVel = Vector2.zero;
		//Animate
		while (messageTimer < messageTime) {
			float t = messageTimer / messageTime;
			// Size is the curve value at normalised time t, times the style scale, times a curve
			// sampled at the raw damage value, so the damage curve's keys are in damage units.
			hitNumber.gameObject.transform.localScale = Vector3.one * scaleCurve.Evaluate(t) * scale * m_damageToScaleCurve.Evaluate(damage);
			col.a = alphaCurve.Evaluate(t);
			hitNumber.m_damage.color = col;
			hitNumber.m_movePos = movement * moveCurve.Evaluate(t);

			//Spread
			UIHitNumber closestHit = hitNumber;
			// Only neighbours closer than m_minDistForSpread count, and the loop keeps the nearest
			// one; the inequality check skips this number itself.
			float closestDist = m_minDistForSpread;
			bool isTooClose = false;
			for (int i = 0; i < m_hitPositions.Count; i++) {
				//If it's really close to another, bounce away
				if (Vector2.Distance(m_hitPositions[i].MyDesiredClampedPosition(), hitNumber.MyDesiredClampedPosition()) < closestDist && m_hitPositions[i] != hitNumber) {
					closestDist = Vector2.Distance(m_hitPositions[i].MyDesiredClampedPosition(), hitNumber.MyDesiredClampedPosition());
					closestHit = m_hitPositions[i];
					isTooClose = true;
				}
			}

			if (isTooClose) {
				Vector2 diff = hitNumber.MyDesiredClampedPosition() - closestHit.MyDesiredClampedPosition();
				// The push grows as the gap shrinks below 1.1 times the threshold. With threshold
				// 100 and distance 40 it adds 70 times m_moveAwayFactor along the direction away
				// from the neighbour; two numbers at the same point get a zero direction and no
				// push.
				spreadVel.x += diff.normalized.x * m_moveAwayFactor * (m_minDistForSpread * 1.1f - diff.magnitude);
				spreadVel.y += diff.normalized.y * m_moveAwayFactor * (m_minDistForSpread * 1.1f - diff.magnitude);
			} else {
				// With no close neighbour the velocity decays by m_moveAwayFriction once per
				// frame, so the slowdown depends on frame rate.
				spreadVel *= m_moveAwayFriction;
			}

			// The velocity accumulates into m_offset, which UIHitNumber adds to its screen
			// position in LateUpdate.
			hitNumber.m_offset += spreadVel;

			//Clamp out of UI Elements
			m_uiElementsToAvoid.CheckForOverlap(hitNumber);

			// Time.deltaTime advances the timer, so messageTime is in seconds, and the loop yields
			// one frame per pass.
			messageTimer += Time.deltaTime;
			yield return null;
		}

		//Remove
		m_hitPositions.Remove(hitNumber);
		// The number leaves the shared list before it is destroyed, so the remaining coroutines
		// stop measuring against it.
		Destroy(hitNumber.gameObject);
	}
}
