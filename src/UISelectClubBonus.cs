/*
 * Drives a club-selection popup. SetUpScreen records the bonus team in Game, resets the club
 * buttons, moves the bonus club first and any locked club last, fills the heading and colours, and
 * clones one bonus tab per reward. SelectClub stores the choice and restyles the join button.
 * JoinClub broadcasts the choice over Photon, applies the team to the local car, sets up the
 * tutorial if needed, then plays in-game music and dismisses the popup. OnEnable destroys tabs
 * left over from earlier setups.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using I2.Loc;

public class UISelectClubBonus : MonoBehaviour
{
	[SerializeField]
	UIClubSelectButton[] m_clubs;

	[SerializeField]
	UIMenuGenericMessagePopUp m_menuPopUp;

	[SerializeField]
	UIBonusTab m_bonusTab;

	/// <summary>
	/// Holds the tab clones made by SetUpScreen; the next OnEnable destroys them.
	/// </summary>
	List<UIBonusTab> m_tabList = new List<UIBonusTab>();

	[SerializeField]
	[Header("UI Stuff")]
	Text m_heading;
	[SerializeField]
	Image m_bannerBacking;
	[SerializeField]
	Image m_startWithBacking;

	[SerializeField]
	[Header("Button Stuff")]
	Image m_buttonFront;
	[SerializeField]
	Text m_buttonText;
	[SerializeField]
	GameObject m_button;

	[SerializeField]
	Button3D m_button3D;

	[SerializeField]
	GameObject m_bonus;

	[SerializeField]
	[Header("Tutorial")]
	Upgrade m_upgrade;

	[SerializeField]
	bool m_isTutorial;

	/// <summary>
	/// -1 means no club has been chosen; JoinClub falls back to club 0 in that case.
	/// </summary>
	int teamSelected = -1;

	void OnEnable()
	{
		print("renabled i guess?");
		if(!m_isTutorial)
		{
			// Outside the tutorial the template tab is hidden, so only its clones appear.
			m_bonusTab.gameObject.SetActive(false);
		}
		foreach (UIBonusTab bt in m_tabList)
		{
			Destroy(bt.gameObject);
		}
		m_tabList.Clear();
		m_button.SetActive(false);
	}

	public void SelectClub(int teamIndex)
	{
		teamSelected = teamIndex;
		m_buttonFront.color = m_clubs[teamIndex].m_teamProps.m_largeButtonColor;

		string teamString = ScriptLocalization.Get(m_clubs[teamIndex].m_teamProps.m_teamName);
		string joinString = ScriptLocalization.Get("Join Club");

		m_buttonText.text = string.Format(joinString, teamString);

		m_button3D.ResetColour(m_clubs[teamIndex].m_teamProps.m_largeButtonColor);
		// Turning the button off and on again makes its components receive OnDisable and OnEnable
		// anew.
		m_button.SetActive(false);
		m_button.SetActive(true);

		print("team selected: " + teamIndex.ToString() + "  bonus team:   >>" + transform.GetInstanceID().ToString());
		// The bonus marker is shown only when the chosen club matches the bonus team stored by
		// SetUpScreen.
		if(teamIndex == Game.Instance.m_bonusTeam)
		{
			m_bonus.SetActive(true);
		}
		else
		{
			m_bonus.SetActive(false);
		}
	}

	public void JoinClub()
	{
		if(teamSelected == -1) teamSelected = 0;
		// Broadcasts the chosen team index as a Photon event with the reliable flag set, then
		// updates the local car and uploads its definition.
		PhotonNetwork.RaiseEvent(59, teamSelected, true, RaiseEventOptions.Default);
		Car.LocalPlayerCar.m_carDefinition.m_team = teamSelected;
		Car.LocalPlayerCar.UpdateFromGarageInfo(Car.LocalPlayerCar.m_carDefinition);


		Car.LocalPlayerCar.m_carDefinition.UploadCustomToPlayfab();

		// In the tutorial, choosing club 0 also grants m_upgrade.
		if(teamSelected == 0 && m_isTutorial)
		{
			Car.LocalPlayerCar.AddUpgrade(m_upgrade, false, true);
		}
		if(m_isTutorial)
		{
			Car.LocalPlayerCar.InputEnabled = true;
			Car.LocalPlayerCar.StartAccelerating();
			// Spawns tutorial AI for each of teams 0 to 2 except the player's; choosing 1 spawns
			// AI for 0 and 2.
			for(int i = 0; i < 3; i++)
			{
				if(i != teamSelected) Game.Instance.AIManager.CreateTutorialAI(i, Game.Instance.m_AISpawnersTutorial[i].transform);
			}
		}
		Bootstrap.Instance.MasterPlaylist.Play("InGame", true, true);
		m_menuPopUp.Dismiss();
	}

	public void SetUpScreen(int lockedTeam, int bonusTeam, int tokensToGive, uint weaponTogive, uint upgradeToGive)
	{
		Game.Instance.m_bonusTeam = bonusTeam;
		print("set bonus team:    >>" + transform.GetInstanceID().ToString());
		foreach (UIClubSelectButton cb in m_clubs)
		{
			cb.m_button.isDisabled = false;
			cb.m_bonusTag.SetActive(false);
			cb.m_fullTag.SetActive(false);
		}

		// The bonus club is moved to the front of its siblings, and a locked club is moved to the
		// end and disabled.
		m_clubs[bonusTeam].transform.SetAsFirstSibling();
		m_clubs[bonusTeam].m_bonusTag.SetActive(true);
		string teamString = ScriptLocalization.Get(m_clubs[bonusTeam].m_teamProps.m_teamName);
		string bonusString = ScriptLocalization.Get("Start Bonus Heading");
		m_heading.text = string.Format(bonusString, teamString);
		m_startWithBacking.color = m_clubs[bonusTeam].m_teamProps.m_largeButtonColor;
		m_bannerBacking.color = m_clubs[bonusTeam].m_teamProps.m_largeButtonColor;
		if(lockedTeam > -1)
		{
			m_clubs[lockedTeam].transform.SetAsLastSibling();
			m_clubs[lockedTeam].m_button.isDisabled = true;
			m_clubs[lockedTeam].m_fullTag.SetActive(true);
		}

		// Each nonzero reward adds one tab; an id of 0 for the weapon or upgrade means none is
		// given.
		if(tokensToGive > 0)
		{ 
			UIBonusTab bt = Instantiate(m_bonusTab, m_bonusTab.transform.parent, false);
			print("BONUS TAB: " + bt);
			bt.m_text.text = string.Format(ScriptLocalization.Get("Tokens Formatted"), tokensToGive);
			m_tabList.Add(bt);
			bt.gameObject.SetActive(true);
		}
		if(weaponTogive > 0)
		{
			string weaponToString = ScriptLocalization.Get(Game.Instance.GetWeapon(weaponTogive).m_bottomGetString);
			UIBonusTab bt = Instantiate(m_bonusTab, m_bonusTab.transform.parent, false);
			bt.m_text.text = weaponToString;
			m_tabList.Add(bt);
			bt.gameObject.SetActive(true);
		}
		if(upgradeToGive > 0)
		{
			string upgradeToString = ScriptLocalization.Get(Game.Instance.GetUpgrade(upgradeToGive).m_nameString);
			UIBonusTab bt = Instantiate(m_bonusTab, m_bonusTab.transform.parent, false);
			bt.m_text.text = upgradeToString;
			m_tabList.Add(bt);
			bt.gameObject.SetActive(true);
		}
	}
}
