/*
 * Fills one level-up reward screen by cloning templates. SetUpReward and SetUpCurrencyReward add
 * earned entries, AddPrize and AddCurrencyPrize add next-level preview entries, and ShowStamp
 * spawns a currency stamp at a marker. Each add hides its template and activates only the clone,
 * so the template stays hidden and reusable. In SetUpReward, SetUpCurrencyReward and AddPrize, an
 * empty localization result falls back to the raw key with a warning.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpReward : MonoBehaviour {
    [SerializeField]
    private Transform m_parent;
    [SerializeField]
	public Text m_nextLevelLoc;

    [Header("CurrencyRewardStuff")]
    [SerializeField]
	private string m_gemReward;
	[SerializeField]
	private string m_coinReward;

	[SerializeField]
	private UIRewardStamp m_rewardStamp;
	[SerializeField]
	private Transform m_rewardStampLocation;

	[SerializeField]
	private UILevelUpRewardInfo m_rewardTemplate;
	[Header("Next Prizes")]
	[SerializeField]
	private GameObject m_nextPrizeTemplate;

	public void SetUpReward(string description, GameObject mesh) {
		m_rewardTemplate.gameObject.SetActive(false);
		UILevelUpRewardInfo newReward = Instantiate(m_rewardTemplate, m_rewardTemplate.transform.parent);
		newReward.gameObject.SetActive (true);

		string loc = I2.Loc.ScriptLocalization.Get (description);
		if (loc == string.Empty) {
			Debug.LogWarning ("Missing Loc: " + description);
			loc = description;
		}

		newReward.m_text.text = loc;

		// With instantiateInWorldSpace false, the mesh keeps its prefab local offsets relative to
		// the placement transform.
		Instantiate (mesh, newReward.m_3DObjectPlacement, false);
	}

	public void SetUpCurrencyReward(string currencyID, int amount) {
		m_rewardTemplate.gameObject.SetActive(false);

		UILevelUpRewardInfo newReward = Instantiate(m_rewardTemplate, m_rewardTemplate.transform.parent);
		newReward.gameObject.SetActive (true);

		string desc;

		// Any ID other than CN is treated as gems here.
		if (currencyID == "CN") {
			desc = m_coinReward;
			newReward.m_coinIcon.SetActive (true);
		} else {
			desc = m_gemReward;
			newReward.m_gemIcon.SetActive (true);
		}

		string loc = I2.Loc.ScriptLocalization.Get (desc);
		if (loc == string.Empty) {
			Debug.LogWarning ("Missing Loc: " + desc);
			loc = desc;
		}

		// The localized text is a format string, so amount 400 replaces {0} and shows as 400.
		newReward.m_text.text = string.Format(loc, amount.ToString());
	}

	public void ShowStamp(int currencyID, int amount) {
		// Created under the marker's parent, then moved to the marker's world position, so the
		// stamp lands on the marker.
		UIRewardStamp newStamp = Instantiate(m_rewardStamp, m_rewardStampLocation.parent, false);
		newStamp.transform.position = m_rewardStampLocation.position;
		newStamp.gameObject.SetActive (true);
		newStamp.ShowStamp (currencyID, amount);
	}

	public void AddPrize(string description) {
		m_nextPrizeTemplate.SetActive (false);
		GameObject newPrize = Instantiate (m_nextPrizeTemplate, m_nextPrizeTemplate.transform.parent, false);

		string loc = I2.Loc.ScriptLocalization.Get (description);
		if (loc == string.Empty) {
			Debug.LogWarning ("Missing Loc: " + description);
			loc = description;
		}

		newPrize.GetComponentInChildren<Text> (true).text = loc;

		newPrize.SetActive (true);
	}

	//currencyID indicates the currency.
	// "CN" for coins
	// "GM" for gems
	public void AddCurrencyPrize(string currencyID, int amount) {
		m_nextPrizeTemplate.SetActive (false);

		// IDs other than CN or GM leave desc empty, so the entry text is empty; this method has no
		// raw-key fallback.
		string desc = string.Empty;
		if (currencyID == "CN") {
			desc = I2.Loc.ScriptLocalization.Get (m_coinReward);
		} else if (currencyID == "GM") {
			desc = I2.Loc.ScriptLocalization.Get (m_gemReward);
		}

		GameObject newPrize = Instantiate (m_nextPrizeTemplate, m_nextPrizeTemplate.transform.parent, false);

		newPrize.GetComponentInChildren<Text> (true).text = string.Format(desc, amount.ToString());

		newPrize.SetActive (true);
	}
}
