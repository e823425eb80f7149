/*
 * Runs the level-up presentation as a chain of coroutines. OnEnable puts the stamper and Next
 * button offscreen and shows the old XP. AnimateStampSequence then fills the bar, drops the
 * stamper to bump the medal level, may animate the new progress, slides in Next and waits for
 * m_nextButtonPressed. AnimateRewardSequence builds a UILevelUpReward screen for this level and
 * the next, slides it in through MoveScreens, stamps the currency reward, plays confetti and
 * clears NeedLevelUp. m_bigBlocker is off while waiting for Next, on during the reward build, then
 * off again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpSequence : MonoBehaviour {
    [Header("Stamper")]
    [SerializeField]
	private Transform m_stamperMesh;
	[SerializeField]
	private Vector3 m_stamperOffscreenPos;
	[SerializeField]
	private float m_stampOnTime;
	[SerializeField]
	private float m_stampStayTime;
	[SerializeField]
	private float m_stampOfftime;
	[SerializeField]
	private UICameraShakeable m_shakeableCamera;
	[SerializeField]
	private ForceEffect m_stampEffect;

    [Header("XPBar Info")]
    [SerializeField]
	private Text[] m_levelTextForMedal;
	[SerializeField]
	private Image m_progressBar;
    [SerializeField]
    private Text m_progressText;
    [SerializeField]
	private float m_animateBarTime;

    [Header("Major Hookups")]
    [SerializeField]
	private LevelRewardList m_rewardList;
	[SerializeField]
	private Transform m_levelInfoScreen;
	[SerializeField]
	private Transform m_firstNextButton;
	[SerializeField]
	private UILevelUpReward m_rewardTemplateScreen;
	[SerializeField]
	private UINextLevelUnlocks m_nextRewardScreen;
	[SerializeField]
	private float m_offsceenX;
	[SerializeField]
	private AnimationCurve m_screenCurve;
	[SerializeField]
	private float m_animateScreenTime;
	[SerializeField]
	private GameObject m_bigBlocker;


    [Header("PFX")]
    [SerializeField]
	private GameObject m_hitEffect;
	[SerializeField]
	private GameObject m_glowEffect;
	[SerializeField]
	private Transform m_medalPosition;
	[SerializeField]
	private GameObject m_confettiEffect;
	[SerializeField]
	private Transform m_confettiPosition;

    [Header("New BG")]
    [SerializeField]
	private Transform m_background;

    [Header("Audio Links")]
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu" })]
    private MasterAudioLink m_introAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu3D" })]
	private MasterAudioLink m_crusherHitAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu3D" })]
	private MasterAudioLink m_crusherMoveAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu" })]
	private MasterAudioLink m_nextPanelAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu" })]
	private MasterAudioLink m_confettiAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu" })]
	private MasterAudioLink m_celebrateAudioLink;
    [SerializeField]
    [MasterAudioBusGroup(new string[] { "Menu" })]
    private MasterAudioCollection m_stampAudioLink;

    /// <summary>
    /// Set by Next. AnimateStampSequence polls it every frame before moving on to the rewards.
    /// </summary>
    public bool m_nextButtonPressed = false;
	/// <summary>
	/// The centred screen. MoveScreens slides it out, destroys it and replaces it with the incoming
	/// one.
	/// </summary>
	private Transform m_currentScreen;

    void OnEnable() {
		m_stamperMesh.localPosition = m_stamperOffscreenPos;
		// Only x is moved offscreen; z becomes 0 because the two-argument Vector3 constructor is
		// used.
		m_firstNextButton.localPosition = new Vector3 (m_offsceenX, m_firstNextButton.localPosition.y);
		m_introAudioLink.Play ();
        SetInfo();
		StartCoroutine (AnimateStampSequence ());
    }

    private void Update()
    {
		// Portrait, meaning taller than wide, gets scale 125; landscape and square get 80. The
		// check runs every frame, so it follows rotation.
		if (Screen.width < Screen.height) {
			m_background.localScale = new Vector3 (125, 125, 300);
		} else {
			m_background.localScale = new Vector3(80, 80, 300);
		}
    }

    private void SetInfo() {
		// Every medal label shows the previous level plus one, so a stored 4 shows 5. The bar and
		// text are set inside the loop, so an empty array leaves them untouched.
		foreach (Text levelText in m_levelTextForMedal)
		{
			levelText.text = (Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 1).ToString ();
			m_progressBar.fillAmount = Bootstrap.Instance.PlayfabManager.XPPreviousProgress;

			m_progressText.text = Bootstrap.Instance.PlayfabManager.XPPreviousPoints + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel (Bootstrap.Instance.PlayfabManager.XPPreviousLevel);
		}
    }

	public void Next() {
		m_nextButtonPressed = true;
	}

	private IEnumerator AnimateStampSequence() {
		m_currentScreen = m_levelInfoScreen;
		float timer = 0;

		// Shows the old level as complete, with the bar full and the text N/N, for example
		// 800/800, before the stamp lands.
		m_progressBar.fillAmount = 1f;
		m_progressText.text = Bootstrap.Instance.PlayfabManager.XPPointsForLevel (Bootstrap.Instance.PlayfabManager.XPPreviousLevel) + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel (Bootstrap.Instance.PlayfabManager.XPPreviousLevel);

		yield return new WaitForSeconds (1.25f);

		m_celebrateAudioLink.Play ();
		m_crusherMoveAudioLink.Play (m_stamperMesh);

		timer = 0f;
		while (timer < m_stampOnTime) {
			// The last frame's t stays below 1, so the exact target is set after the loop.
			m_stamperMesh.localPosition = Vector3.Lerp (m_stamperOffscreenPos, Vector3.zero, (timer / m_stampOnTime));
			timer += Time.deltaTime;
			yield return null;
		}
		m_stamperMesh.localPosition = Vector3.zero;

		// At impact: camera shake, hit sound and hit effect at the medal. The labels then jump to
		// the previous level plus two, so a stored 4 now shows 6.
		m_shakeableCamera.ApplyForceEffect (m_stampEffect, 1f);
		m_crusherHitAudioLink.Play (m_stamperMesh);
		GameObject hitEffect = Instantiate (m_hitEffect, m_medalPosition.parent, false);
		hitEffect.transform.position = m_medalPosition.position;
		foreach (Text t in m_levelTextForMedal) {
			t.text = (Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 1 + 1).ToString ();
		}

		// Only when exactly one level-up is pending does the bar reset to 0 of the next level's
		// requirement; otherwise it stays full.
		if (1 == Bootstrap.Instance.PlayfabManager.LevelUpPending) {
			m_progressBar.fillAmount = 0;
            m_progressText.text = "0/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 1);
		}

		yield return new WaitForSeconds (m_stampStayTime);

		GameObject glowEffect = Instantiate (m_glowEffect, m_medalPosition.parent, false);
		glowEffect.transform.position = m_medalPosition.position;
		m_crusherMoveAudioLink.Play (m_stamperMesh);

		timer = 0f;
		while (timer < m_stampOfftime) {
			m_stamperMesh.localPosition = Vector3.Lerp (Vector3.zero, m_stamperOffscreenPos, (timer / m_stampOfftime));
			timer += Time.deltaTime;
			yield return null;
		}
		m_stamperMesh.localPosition = m_stamperOffscreenPos;

		// For a single pending level, the bar and count rise from 0 over 0.4s. With 300 current
		// points, at 0.2s the text shows 150 over the amount needed.
		if (1 == Bootstrap.Instance.PlayfabManager.LevelUpPending) {
			timer = 0f;
			float fillTime = 0.4f;
			while (timer < fillTime) {
				m_progressBar.fillAmount = Mathf.Lerp (0, Bootstrap.Instance.PlayfabManager.XPProgress, timer / fillTime);

                float xp = Mathf.Lerp(0, Bootstrap.Instance.PlayfabManager.XPCurrentPoints, timer / fillTime);

                // The int cast truncates, so the shown count never runs ahead of the interpolated
                // value.
                m_progressText.text = ((int)xp) + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPLevel);

                timer += Time.deltaTime;
				yield return null;
			}
			m_progressBar.fillAmount = Bootstrap.Instance.PlayfabManager.XPProgress;
			m_progressText.text = Bootstrap.Instance.PlayfabManager.XPCurrentPoints + "/" + Bootstrap.Instance.PlayfabManager.XPPointsForLevel(Bootstrap.Instance.PlayfabManager.XPLevel);
		}

		m_nextPanelAudioLink.Play ();

		timer = 0f;
		while (timer < m_animateScreenTime) {
			// The y is re-read each frame and kept, while x follows the curve from m_offsceenX to
			// 0.
			m_firstNextButton.localPosition = Vector3.LerpUnclamped (new Vector3 (m_offsceenX, m_firstNextButton.localPosition.y), new Vector3 (0, m_firstNextButton.localPosition.y), (m_screenCurve.Evaluate(timer / m_animateScreenTime)));
			timer += Time.deltaTime;
			yield return null;
		}
		m_firstNextButton.localPosition = new Vector3 (0, m_firstNextButton.localPosition.y);

		// Input is opened only after the Next button has settled.
		m_bigBlocker.SetActive (false);

		while (false == m_nextButtonPressed) {
			yield return null;
		}

		// Started as a separate coroutine rather than yielded, so this one ends here.
		StartCoroutine (AnimateRewardSequence ());
	}


	private IEnumerator AnimateRewardSequence() {
		m_bigBlocker.SetActive (true);
		List<LevelRewardProperties> rewards = new List<LevelRewardProperties> ();

		// Collects unlocks for the reached XPLevel; duplicate list entries produce duplicate
		// reward rows.
		foreach (LevelRewardProperties lrp in m_rewardList.m_majorUnlocks) {
			if (lrp.m_unlocksAtLevel == Bootstrap.Instance.PlayfabManager.XPLevel) {
				rewards.Add (lrp);
			}
		}

		UILevelUpReward levelUpReward = Instantiate (m_rewardTemplateScreen, m_rewardTemplateScreen.transform.parent, false);

		// The heading uses previous level plus 3. A stored 4 gives 7, one past the newly shown 6.
		levelUpReward.m_nextLevelLoc.text = string.Format(I2.Loc.ScriptLocalization.Get("New Next Time"), 
			(Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 3).ToString());

		foreach (LevelRewardProperties lrp in rewards) {
			levelUpReward.SetUpReward (lrp.m_description, lrp.m_mesh);
		}

		int amount;
		string currencyType;

		// The reward is keyed on the previous level. 0 gives 1000 coins, an odd value gives 5
		// gems, and any other even value gives previous × 400 coins, so 4 gives 1600.
		if (Bootstrap.Instance.PlayfabManager.XPPreviousLevel == 0) {
			amount = 1000;
			currencyType = "CN";
		} else if (Bootstrap.Instance.PlayfabManager.XPPreviousLevel % 2 == 1) {
			amount = 5;
			currencyType = "GM";
		} else {
			currencyType = "CN";
			amount = (Bootstrap.Instance.PlayfabManager.XPPreviousLevel) * 400;
		}

		levelUpReward.SetUpCurrencyReward (currencyType, amount);

		//Do the next time stuff
		rewards.Clear ();

		// Preview entries for the level after XPLevel, using their pre-unlock descriptions.
		foreach (LevelRewardProperties lrp in m_rewardList.m_majorUnlocks) {
			if (lrp.m_unlocksAtLevel == Bootstrap.Instance.PlayfabManager.XPLevel + 1) {
				rewards.Add (lrp);
			}
		}

		foreach (LevelRewardProperties lrp in rewards) {
			levelUpReward.AddPrize (lrp.m_preUnlockedDesc);
		}

		//Next level currency
		int nextamount;
		string nextcurrencyType;
		// Same rule one level ahead, without the level-0 case. Previous 4 checks 5, which is odd,
		// and gives 5 gems; previous 5 checks 6 and gives 2400 coins.
		if ((Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 1) % 2 == 1) {
			nextamount = 5;
			nextcurrencyType = "GM";
		} else {
			nextcurrencyType = "CN";
			nextamount = (Bootstrap.Instance.PlayfabManager.XPPreviousLevel + 1) * 400;
		}
		levelUpReward.AddCurrencyPrize (nextcurrencyType, nextamount);

		levelUpReward.gameObject.SetActive (true);
		// Starts offscreen to the right; MoveScreens slides it to the origin.
		levelUpReward.transform.localPosition = Vector3.right * m_offsceenX;

		// MoveScreens runs alongside. The fixed 0.75s waits here are not tied to
		// m_animateScreenTime.
		StartCoroutine (MoveScreens (levelUpReward.transform));
		yield return new WaitForSeconds (0.75f);

		// The stamp takes an int ID: 1 for CN and 2 for GM, matching currencyType above.
		int currencyID = 1;
		if (currencyType == "GM")
			currencyID = 2;
		levelUpReward.ShowStamp(currencyID, amount);
		m_stampAudioLink.Play(currencyType);
		yield return new WaitForSeconds (0.75f);

		//confetti time
		GameObject confettiEffect = Instantiate (m_confettiEffect, m_confettiPosition.parent, false);
		confettiEffect.transform.position = m_confettiPosition.position;
		m_confettiAudioLink.Play ();

		// Clears the manager's level-up flag only after the stamp and confetti have started.
		Bootstrap.Instance.PlayfabManager.NeedLevelUp = false;
		m_bigBlocker.SetActive (false);
	}

	private IEnumerator MoveScreens(Transform newScreen) {
		m_nextPanelAudioLink.Play ();

		float timer = 0f;
		while (timer < m_animateScreenTime) {
			// Both screens share one curve value, so the old screen leaves to the left as the new
			// one arrives from the right.
			m_currentScreen.localPosition = Vector3.LerpUnclamped (Vector3.zero, Vector3.left * m_offsceenX, (m_screenCurve.Evaluate(timer / m_animateScreenTime)));
			newScreen.localPosition = Vector3.LerpUnclamped (Vector3.right * m_offsceenX, Vector3.zero, (m_screenCurve.Evaluate(timer / m_animateScreenTime)));
			timer += Time.deltaTime;
			yield return null;
		}
		newScreen.localPosition = Vector3.zero;

		// The first call destroys m_levelInfoScreen itself; afterwards the reward screen becomes
		// the current one.
		Destroy (m_currentScreen.gameObject);
		m_currentScreen = newScreen;
	}
}
