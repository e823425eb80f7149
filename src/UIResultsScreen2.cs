/*
 * Runs the end-of-match results panel as one coroutine. StartAnimating parks the next button off
 * to the side and starts RewardsSequence, which reads the pending rewards from the RewardManager,
 * counts up points, coins and XP, may celebrate a new best, then pops in the cars that SetUpCars
 * laid out. The sequence slides the button in and waits for PressNext to set m_nextButtonPressed,
 * and only then commits XP and coins and clears the rewards. Taps raise m_AnimSpeed, which only
 * MoveObject and ScaleCar read. TickupCoinReward adds ad coins on top of m_coinReward, so it needs
 * RewardsSequence to have stored that value first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using EasyMobile;

public class UIResultsScreen2 : MonoBehaviour
{
	[Header("Hook Ups")]
	[SerializeField]
	UIRewardController m_rewardController;
	[SerializeField]
	UIXPField m_xpField;
	[SerializeField]
	MenuController m_menuController;
	[SerializeField]
	[Header("Animation Settings")]
	float m_xOffset;
	[SerializeField]
	AnimationCurve m_moveCurve;
	[SerializeField]
	AnimationCurve m_textScaleCurve;
	[SerializeField]
	[Header("Timers")]
	float m_animateTime;
	[Header("Strings")]
	[SerializeField]
	Text m_finalPointsText;
	[SerializeField]
	Text m_bestPointsText;
	[SerializeField]
	Text m_carsWreckedText;
	[SerializeField]
	Text m_wreckedByText;
	[SerializeField]
	Text m_moreText;
	[SerializeField]
	Transform m_pointsStampPos;
	[SerializeField]
	Transform m_youWreckedTextTransform;
	[SerializeField]
	Transform m_carsWreckedNumberTransform;
	[SerializeField]
	Transform m_moreCarsTransform;
	[SerializeField]
	GameObject m_newBest;
	[Header("Cars")]
	[SerializeField]
	float m_carPositionXoffset;
	[SerializeField]
	float m_carPositionBaseY;
	[SerializeField]
	float m_carPositionYoffset;
	[SerializeField]
	UICarSubMenu m_carContainer;
	[SerializeField]
	GameObject m_jazz;
	[SerializeField]
	float m_carRotation;
	[SerializeField]
	AnimationCurve m_carScaleCurve;
	[SerializeField]
	float m_carScaleTime;
	[SerializeField]
	[Header("Button")]
	Transform m_button;
	[SerializeField]
	[Header("FX")]
	ForceEffect m_camShake;
	[SerializeField]
	UICameraShakeable m_cam;
	[SerializeField]
	GameObject m_pfx;
	[SerializeField]
	GameObject m_confetti;
	[SerializeField]
	GameObject m_newBestPFX;
	[SerializeField]
	[Header("CurrencyJunk")]
	Transform m_currencyHolder;
	[SerializeField]
	Text m_coinsText;
	[SerializeField]
	Text m_XPText;
	[SerializeField]
	Text m_gemsText;
	[SerializeField]
	GameObject m_gemsHolder;
	[SerializeField]
	[Header("Sharing")]
	GameObject m_gameLogo;
	[SerializeField]
	GameObject[] m_removeUI;
	[SerializeField]
	[Header("AudioLinks")]
	AnimationCurve m_countUpPitchCurve;
	[SerializeField]
	[MasterAudioBusGroup(new string[]{"Menu"})]
	MasterAudioLink m_countUpAudioLink;
	[MasterAudioBusGroup(new string[]{"Menu"})]
	[SerializeField]
	MasterAudioLink m_countFinishedAudioLink;
	[MasterAudioBusGroup(new string[]{"Menu"})]
	[SerializeField]
	MasterAudioLink m_slideInAudioLink;
	[MasterAudioBusGroup(new string[]{"Menu"})]
	[SerializeField]
	MasterAudioLink m_slamAudioLink;
	[SerializeField]
	[MasterAudioBusGroup(new string[]{"Menu"})]
	MasterAudioLink m_panelSlideAudioLink;
	[MasterAudioBusGroup(new string[]{"Menu"})]
	[SerializeField]
	MasterAudioLink m_nextButtonSlideAudioLink;
	[MasterAudioBusGroup(new string[]{"Menu"})]
	[SerializeField]
	MasterAudioLink m_highScoreAudioLink;


	/// <summary>
	/// Set to true by PressNext and polled by RewardsSequence; this class only ever sets it to
	/// true.
	/// </summary>
	public bool m_nextButtonPressed = false;
	/// <summary>
	/// Multiplier on Time.deltaTime in MoveObject and ScaleCar, kept in the range 1 to 5 by Update.
	/// The count-up and car pop-in loops in RewardsSequence run at normal speed and ignore it.
	/// </summary>
	public float m_AnimSpeed = 1;
	/// <summary>
	/// Coin reward stored once the count-up ends. TickupCoinReward counts up from this value, so it
	/// stays 0 if the ad reward runs before that point.
	/// </summary>
	int m_coinReward;

	/// <summary>
	/// Containers created by SetUpCars, in display order, which RewardsSequence scales in one at a
	/// time. It is cleared at the start of each sequence.
	/// </summary>
	List<Transform> m_cars = new List<Transform>();

	public void StartAnimating()
	{
		// Parks the button at m_xOffset so that MoveObject can later slide it from there back to
		// the origin.
		m_button.localPosition = new Vector3(m_xOffset, 0);

		StartCoroutine(RewardsSequence());
	}

	public void PressNext()
	{
		m_nextButtonPressed = true; 
	}

	void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			// Each tap adds 0.4 and the result is clamped to [1, 5]; starting from 1, ten taps
			// reach the cap of 5.
			m_AnimSpeed += 0.4f;
			m_AnimSpeed = Mathf.Clamp(m_AnimSpeed, 1, 5f);
		}
	}

	void OnEnable()
	{
		// Gives the m_jazz object to the showroom controller every time this screen is enabled.
		m_menuController.m_showroomController.m_jazz = m_jazz;
	}

	IEnumerator RewardsSequence()
	{
		// Resets the state from any earlier run: empties the car list, shrinks the wrecked labels
		// to zero and hides the new-best banner.
		m_cars.Clear();
		m_youWreckedTextTransform.localScale = Vector3.zero;
		m_carsWreckedNumberTransform.localScale = Vector3.zero;
		m_moreCarsTransform.localScale = Vector3.zero;
		m_newBest.SetActive(false);

		// m_rewardsToGive must hold at least two entries; entry 0 supplies the match score used
		// throughout the sequence.
		RewardInstance rewardPoints = Bootstrap.Instance.RewardManager.m_rewardsToGive[0];
		RewardInstance rewardRank = Bootstrap.Instance.RewardManager.m_rewardsToGive[1];

		int bestScore = Bootstrap.Instance.PlayfabManager.BestScore(rewardPoints.m_whatYouDid);
		m_bestPointsText.text = string.Format(ScriptLocalization.Get("Best"), string.Format("{0:n0}", bestScore));
		Achievement.Score(Achievement.LEADERBOARD_SCORE, bestScore);
		// A score of 1000 or more grants this achievement.
		if(rewardPoints.m_whatYouDid >= 1000) Achievement.Give(Achievement.COMMA_CLUB);
		// The cars leaderboard value is the lifetime kill statistic plus the kills from this
		// match.
		Achievement.Score(Achievement.LEADERBOARD_CARS, Bootstrap.Instance.PlayfabManager.GetTotalStatistic(PlayfabManager.Statistics.Kills) + Bootstrap.Instance.RewardManager.Killed.Count);

		m_finalPointsText.text = "0";
		m_carsWreckedText.text = string.Empty;
		m_coinsText.text = "+0";
		m_XPText.text = "+0";

		SetUpCars();


		yield return new WaitForSeconds(0.5f);

		int finalScore = rewardPoints.m_whatYouDid;
		float timer = 0;
		// finalScore / 1500 is integer division and Lerp clamps its input, so the tick-up lasts
		// 0.5 s for scores below 1500 and 1 s for scores of 1500 or more; for example, 1499 gives
		// 0.5 s and 2000 gives 1 s.
		float tickUpTime = Mathf.Lerp(0.5f, 1f, finalScore / 1500);

		MasterAudioLoopLink loopLink = new MasterAudioLoopLink();
		// The loop sound plays only for a positive score, and the stop after the loop is guarded
		// by the same check.
		if(finalScore > 0) m_countUpAudioLink.PlayLoop(null, ref loopLink);


		// Points, coins and XP count up together. The XP shown here leaves out the per-kill XP,
		// which is added car by car later. With XPReward 100, XPPerKill 10 and 3 kills, XP counts
		// to 70 and then steps to 80, 90 and 100.
		while(timer < tickUpTime)
		{
			m_finalPointsText.text = string.Format("{0:n0}", Mathf.RoundToInt(Mathf.Lerp(0, finalScore, timer / tickUpTime)));
			m_coinsText.text = "+" + Mathf.FloorToInt(Mathf.Lerp(0, Bootstrap.Instance.RewardManager.CoinReward, timer / tickUpTime));
			m_XPText.text = "+" + Mathf.FloorToInt(Mathf.Lerp(0, Bootstrap.Instance.RewardManager.XPReward - (Bootstrap.Instance.RewardManager.XPPerKill * Bootstrap.Instance.RewardManager.Killed.Count), timer / tickUpTime)).ToString();
			timer += Time.deltaTime;

			// The pitch curve is sampled at elapsed seconds, not at the 0-to-1 progress fraction.
			loopLink.SetPitch(m_countUpPitchCurve.Evaluate(timer));
			yield return null;
		}

		// The last loop frame stops short of t = 1, so the texts are set to the exact final values
		// here.
		m_coinReward = Bootstrap.Instance.RewardManager.CoinReward;
		m_finalPointsText.text = string.Format("{0:n0}", finalScore);
		m_coinsText.text = "+" + Bootstrap.Instance.RewardManager.CoinReward;
		m_XPText.text = "+" + (Bootstrap.Instance.RewardManager.XPReward - (Bootstrap.Instance.RewardManager.XPPerKill * Bootstrap.Instance.RewardManager.Killed.Count)).ToString();

		if(finalScore > 0)
		{
			loopLink.Stop();
			m_countFinishedAudioLink.Play();
		}

		yield return new WaitForSeconds(0.35f);

		// When this match's score counts as a best, the banner, camera shake, particles and sound
		// add a 0.2 s pause before and a 1.5 s pause after.
		if(Bootstrap.Instance.PlayfabManager.IsBestScore(rewardPoints.m_whatYouDid))
		{
			yield return new WaitForSeconds(0.2f);
			m_newBest.SetActive(true);
			m_cam.ApplyForceEffect(m_camShake);
			// Both effect clones go under the confetti's parent. The new-best effect is placed on
			// the banner, and the confetti clone keeps the template's position.
			GameObject pfx = Instantiate(m_newBestPFX, m_confetti.transform.parent, false);
			pfx.transform.position = m_newBest.transform.position;
			pfx.SetActive(true);
			pfx = Instantiate(m_confetti, m_confetti.transform.parent, false);
			pfx.transform.position = m_confetti.transform.position;
			pfx.SetActive(true);
			m_highScoreAudioLink.Play();

			yield return new WaitForSeconds(1.5f);
		}



		m_youWreckedTextTransform.localScale = Vector3.one;
		// The number label scales in whenever SetUpCars added a container, but its text stays
		// empty unless there were kills, because it is only written when Killed.Count > 0.
		if(m_cars.Count > 0) m_carsWreckedNumberTransform.localScale = Vector3.one;
		yield return new WaitForSeconds(0.2f);
		// XP without the per-kill bonus; each car below adds one XPPerKill on top of this base.
		int XPWithoutCars = (Bootstrap.Instance.RewardManager.XPReward - (Bootstrap.Instance.RewardManager.XPPerKill * Bootstrap.Instance.RewardManager.Killed.Count));
		for(int i = 0; i < m_cars.Count; i++)
		{
			m_slideInAudioLink.Play();

			timer = 0;
			// Each car grows from 0.001 scale along m_carScaleCurve over m_carScaleTime.
			// LerpUnclamped lets curve values above 1 overshoot the full size.
			while(timer < m_carScaleTime)
			{
				m_cars[i].localScale = Vector3.LerpUnclamped(Vector3.one * 0.001f, Vector3.one, m_carScaleCurve.Evaluate(timer / m_carScaleTime));
				timer += Time.deltaTime;
				yield return null;
			}
			// Only for kills do the count and XP step up; a killer car or the player's own car
			// just pops in.
			if(Bootstrap.Instance.RewardManager.Killed.Count > 0)
			{
				m_carsWreckedText.text = (i + 1).ToString();
				m_XPText.text = "+" + (XPWithoutCars + ((i + 1) * Bootstrap.Instance.RewardManager.XPPerKill)).ToString();
			}
			// Sets the exact final scale, since the loop may end with a curve value that is not
			// exactly 1.
			m_cars[i].localScale = Vector3.one;
			m_cam.ApplyForceEffect(m_camShake);
			GameObject pfx = Instantiate(m_pfx, m_pfx.transform.parent, false);
			// The impact particles appear 0.3 units above the car.
			pfx.transform.position = m_cars[i].transform.position + (new Vector3(0, 0.3f, 0));
			pfx.SetActive(true);

			m_slamAudioLink.Play();
			yield return new WaitForSeconds(0.1F);
		}

		// Only three cars are displayed, so for more kills a "more" badge shows the rest, e.g. 5
		// kills shows 2. The count and XP then jump to the full totals.
		if(Bootstrap.Instance.RewardManager.Killed.Count > 3)
		{
			timer = 0;
			m_moreText.text = string.Format(ScriptLocalization.Get("More"), (Bootstrap.Instance.RewardManager.Killed.Count - 3).ToString());
			while(timer < m_carScaleTime)
			{
				m_moreCarsTransform.localScale = Vector3.LerpUnclamped(Vector3.one * 0.001f, Vector3.one, m_carScaleCurve.Evaluate(timer / m_carScaleTime));
				timer += Time.deltaTime;
				yield return null;
			}
			m_cam.ApplyForceEffect(m_camShake);
			m_moreCarsTransform.localScale = Vector3.one;
			GameObject pfx = Instantiate(m_pfx, m_pfx.transform.parent, false);
			pfx.transform.position = m_moreCarsTransform.position;
			pfx.SetActive(true);
			m_carsWreckedText.text = Bootstrap.Instance.RewardManager.Killed.Count.ToString();
			m_XPText.text = "+" + Bootstrap.Instance.RewardManager.XPReward;
		}

		yield return new WaitForSeconds(0.25f);
		// The button slide runs as a separate coroutine while this one goes on to poll for the
		// press.
		StartCoroutine(MoveObject(m_button.localPosition, Vector3.zero, m_button, m_animateTime, m_moveCurve, true));

		while(!m_nextButtonPressed)
		{
			yield return null;
		}

		// XP and coins are applied only after Next is pressed. The coins added here are CoinReward
		// without any ad coins counted by TickupCoinReward. The rewards are cleared 0.5 s later,
		// just before leaving the showroom.
		Bootstrap.Instance.PlayfabManager.AddXP(Bootstrap.Instance.RewardManager.XPReward);
		m_xpField.AnimateBarFill();
		Bootstrap.Instance.PlayfabManager.AddCurrency("CN", Bootstrap.Instance.RewardManager.CoinReward);
		yield return new WaitForSeconds(0.5f);
		Bootstrap.Instance.RewardManager.Clear();
		m_menuController.ExitShowroom();
	}

	/// <summary>
	/// Chooses which cars to show. With kills it shows up to three killed cars; otherwise it shows
	/// the killer's car, or the player's own car if there is no killer. Each case clones the
	/// m_carContainer template under the same parent, moves the Car returned by GetCar into it, and
	/// starts it at 0.001 scale for RewardsSequence to grow.
	/// </summary>
	void SetUpCars()
	{
		if(Bootstrap.Instance.RewardManager.Killed.Count != 0)
		{
			m_wreckedByText.text = ScriptLocalization.Get("Cars Wrecked:");

			float xOffset = 0;
			float yOffset = 0;
			float basePosOffset = 0;
			float basePosY = m_carPositionBaseY;

			// Layout is a diagonal centred on the base point. With x offset 100, y offset 20 and
			// base Y 0: two cars sit at (-50,-10) and (50,10); three sit at (-100,-20), (0,0) and
			// (100,20); one sits at (0,0).
			if(Bootstrap.Instance.RewardManager.Killed.Count > 1)
			{
				xOffset = m_carPositionXoffset;
				yOffset = m_carPositionYoffset;
			}

			if(Bootstrap.Instance.RewardManager.Killed.Count == 2)
			{
				basePosOffset = -m_carPositionXoffset / 2;
				basePosY = m_carPositionBaseY - (m_carPositionYoffset / 2);
			}
			if(Bootstrap.Instance.RewardManager.Killed.Count > 2)
			{
				basePosOffset = -m_carPositionXoffset;
				basePosY = m_carPositionBaseY - m_carPositionYoffset;
			}



			for(int i = 0; i < Mathf.Min(3, Bootstrap.Instance.RewardManager.Killed.Count); i++)
			{
				Car thisCar = m_rewardController.GetCar(Bootstrap.Instance.RewardManager.Killed[i]);

				UICarSubMenu carContainer = Instantiate(m_carContainer, m_carContainer.transform.parent, false);
				carContainer.gameObject.SetActive(true);
				// The Car object itself is reparented into the container's mesh transform and
				// centred there.
				thisCar.transform.SetParent(carContainer.m_carMesh);
				thisCar.transform.localPosition = Vector3.zero;
				thisCar.m_steerOverride = 45;
				thisCar.ForMaskedUIList = true;
				carContainer.m_carMesh.localRotation = Quaternion.AngleAxis(m_carRotation, Vector3.up);
				carContainer.transform.localPosition = new Vector3((basePosOffset) + i * xOffset, (basePosY) + (i * yOffset), 0);
				carContainer.SetUp(thisCar.m_carDefinition.m_playerName, true, Vector3.one * 0.75f);
				carContainer.transform.localScale = Vector3.one * 0.001f;
				m_cars.Add(carContainer.transform);
			}
		}
		else
		{
			// The killer's car is shown only if GetCar finds one for Killer; otherwise the
			// player's own car is shown.
			if(m_rewardController.GetCar(Bootstrap.Instance.RewardManager.Killer) != null)
			{
				m_wreckedByText.text = ScriptLocalization.Get("Wrecked By:");

				Car thisCar = m_rewardController.GetCar(Bootstrap.Instance.RewardManager.Killer);

				UICarSubMenu carContainer = Instantiate(m_carContainer, m_carContainer.transform.parent, false);
				carContainer.gameObject.SetActive(true);
				thisCar.transform.SetParent(carContainer.m_carMesh);
				thisCar.transform.localPosition = Vector3.zero;
				thisCar.m_steerOverride = 45;
				thisCar.ForMaskedUIList = true;
				carContainer.m_carMesh.localRotation = Quaternion.AngleAxis(m_carRotation, Vector3.up);
				carContainer.transform.localPosition = new Vector3(0, m_carPositionBaseY, 0);
				carContainer.SetUp(thisCar.m_carDefinition.m_playerName, true, Vector3.one * 0.75f);
				carContainer.transform.localScale = Vector3.one * 0.001f;
				m_cars.Add(carContainer.transform);
			}
			else
			{
				m_wreckedByText.text = ScriptLocalization.Get("You Wrecked Yourself!");

				Car thisCar = m_rewardController.GetCar(Bootstrap.Instance.InventoryManager.CurrentCar);

				UICarSubMenu carContainer = Instantiate(m_carContainer, m_carContainer.transform.parent, false);
				carContainer.gameObject.SetActive(true);
				thisCar.transform.SetParent(carContainer.m_carMesh);
				thisCar.transform.localPosition = Vector3.zero;
				// Unlike the other cases, the player's own car gets a random steering angle
				// between -45 and 45.
				thisCar.m_steerOverride = Random.Range(-45f, 45f);
				thisCar.ForMaskedUIList = true;
                carContainer.m_carMesh.localRotation = Quaternion.AngleAxis(m_carRotation, Vector3.up);
                carContainer.transform.localPosition = new Vector3(0, m_carPositionBaseY, 0);
                carContainer.SetUp(thisCar.m_carDefinition.m_playerName, true, Vector3.one * 0.75f);
				carContainer.transform.localScale = Vector3.one * 0.001f;
				m_cars.Add(carContainer.transform);
			}
		}
	}

	public void StartTickupAdReward()
	{
		StartCoroutine(TickupCoinReward());
	}

	IEnumerator TickupCoinReward()
	{
		yield return new WaitForSeconds(0.5f);
		float timer = 0;
		// The coin text counts from m_coinReward up to m_coinReward plus ShopAdCoins.
		float finalCoins = Bootstrap.Instance.AdManager.ShopAdCoins + m_coinReward;
		// The tick-up lasts between 0.5 and 1 s, scaled by ShopAdCoins over 1500, with Lerp
		// clamping the input.
		float tickUpTime = Mathf.Lerp(0.5f, 1f, Bootstrap.Instance.AdManager.ShopAdCoins / 1500);

		MasterAudioLoopLink loopLink = new MasterAudioLoopLink();
		m_countUpAudioLink.PlayLoop(null, ref loopLink);
	
		while(timer < tickUpTime)
		{
			m_coinsText.text = "+" + Mathf.FloorToInt(Mathf.Lerp(m_coinReward, finalCoins, timer / tickUpTime));
			timer += Time.deltaTime;

			loopLink.SetPitch(m_countUpPitchCurve.Evaluate(timer));
			yield return null;
		}

		m_coinsText.text = "+" + finalCoins;
		loopLink.Stop();
		m_countFinishedAudioLink.Play();
	}

	/// <summary>
	/// Plays the slide sound chosen by isNextButton, then eases localPosition along the curve. Time
	/// advances at m_AnimSpeed, so with time 1 and speed 2 the move takes about 0.5 s. It finishes
	/// by setting the exact end position.
	/// </summary>
	IEnumerator MoveObject(Vector3 start, Vector3 end, Transform objectToMove, float time, AnimationCurve curve, bool isNextButton)
	{
		if(isNextButton)
		{
			m_nextButtonSlideAudioLink.Play();
		}
		else
		{
			m_panelSlideAudioLink.Play();
		}

		float timer = 0;
		while(timer < time)
		{
			objectToMove.localPosition = Vector3.LerpUnclamped(start, end, curve.Evaluate(timer / time));
			timer += (Time.deltaTime * m_AnimSpeed);
			yield return null;
		}
		objectToMove.localPosition = end;
	}

	/// <summary>
	/// Doubles the mesh scale and sets its rotation at once, then waits about m_carScaleTime /
	/// m_AnimSpeed seconds.
	/// </summary>
	IEnumerator ScaleCar(UICarSubMenu menu, bool isWreckedBy)
	{
		float timer = 0;
		menu.m_carMesh.transform.localScale = menu.m_carMesh.transform.localScale * 2;

		menu.m_carMesh.transform.localRotation = Quaternion.AngleAxis(m_carRotation, Vector3.up);
		while(timer < m_carScaleTime)
		{
			timer += (Time.deltaTime * m_AnimSpeed);
			yield return null;
		}
	}

	public void Share()
	{
		StartCoroutine(InternalShare());
	}

	/// <summary>
	/// Shows the logo, hides the listed UI and raises anti-aliasing and shadow quality. It waits
	/// for the end of the frame so that frame renders with those settings, then captures a centred
	/// square whose side is the shorter screen edge; on 1920x1080 that is 1080 pixels starting at x
	/// = 420, y = 0.
	/// </summary>
	IEnumerator InternalShare()
	{
		m_gameLogo.SetActive(true);
		for(int i = 0; i < m_removeUI.Length; i++)
		{
			m_removeUI[i].SetActive(false);
		}

		int previousAntiAliasing = QualitySettings.antiAliasing;
		QualitySettings.antiAliasing = 8;

		ShadowResolution previousShadowResolution = QualitySettings.shadowResolution;
		QualitySettings.shadowResolution = ShadowResolution.VeryHigh;

		yield return new WaitForEndOfFrame();
		int size = Mathf.Min(Screen.height, Screen.width) ;

		string shareMessage = string.Format(ScriptLocalization.Get("Results Share Message"), Bootstrap.Instance.RewardManager.m_rewardsToGive[0].m_whatYouDid.ToString());
		print(shareMessage);
		string path = MobileNativeShare.ShareScreenshot((Screen.width - size) / 2, 
                                                   (Screen.height - size) / 2, size, size, "ss", 
		                                                shareMessage, 
		                                                string.Empty);

		Debug.LogFormat("Screenshot saved at {0}", path);

		// Restores the previous quality settings and UI after the capture.
		QualitySettings.antiAliasing = previousAntiAliasing;
		QualitySettings.shadowResolution = previousShadowResolution;

		for(int i = 0; i < m_removeUI.Length; i++)
		{
			m_removeUI[i].SetActive(true);
		}

		m_gameLogo.SetActive(false);
	}
}
