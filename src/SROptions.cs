/*
 * Debug options grouped by the System.ComponentModel Category attribute. Boolean and integer
 * properties only store values that other code reads. Parameterless methods call into
 * Game.Instance, Bootstrap.Instance and Car.LocalPlayerCar, or raise a PhotonNetwork event. These
 * calls do no null checks, so they expect a running game, and often a local player car, to exist.
 */
using System.ComponentModel;
using UnityEngine;

public class SROptions
{
    /// <summary>
    /// Count passed to CreateAIPlayers, which defaults to 1.
    /// </summary>
    int m_AIToSpawn = 1;
    [Category("AI")]
    public int AIToSpawn
    {
        get { return m_AIToSpawn; }
        set { m_AIToSpawn = value; }
    }

    [Category("AI")]
    public void SpawnAI()
    {
        // The behaviour argument stays Stop, because nothing in this class changes m_AIBehaviour.
        Game.Instance.AIManager.CreateAIPlayers(m_AIToSpawn, m_AIBehaviour);
    }
	
	[Category("AI")]
	public void SpawnTargetAI()
	{
		Game.Instance.AIManager.CreateWeaponAI();
	}

    Car.AIBehaviour m_AIBehaviour = Car.AIBehaviour.Stop;

    bool m_AIShoots = true;
    [Category("AI")]
    public bool AIShoots
    {
        get { return m_AIShoots; }
        set { m_AIShoots = value; }
    }

    [Category("Tutorial")]
    public void Tutorial()
    {
        Bootstrap.Instance.DebugGoToTutorial();
    }

    [Category("Nuke Room")]
    public void NukeRoom()
    {
        // Raises event code 101 with no content. Here true asks for reliable delivery, and
        // whatever code handles the event decides its effect. The other RaiseEvent calls follow
        // the same pattern with their own codes.
        PhotonNetwork.RaiseEvent(101, null, true, RaiseEventOptions.Default);
    }

    [Category("Gems")]
    public void ResetDailyGems()
    {
        PhotonNetwork.RaiseEvent(103, null, true, RaiseEventOptions.Default);
    }

    [Category("Combo")]
    public void ResetComboTracking()
    {
        ComboManager.DebugReset();
    }

    [Category("Debug")]
    public void ReportPlayerList()
    {
        PhotonNetwork.RaiseEvent(108, null, true, RaiseEventOptions.Default);
    }

    

    bool m_allOptions;
    [Category("Shop")]
    public bool AllOptions
    {
        get { return m_allOptions; }
        set { m_allOptions = value; }
    }

    bool m_respawn;
    [Category("Other")]
    public bool Respawn
    {
        get { return m_respawn; }
        set { m_respawn = value; }
    }

    [Category("Other")]
    public void Teleport()
    {
        Car.LocalPlayerCar.TeleportToE();
    }

    bool m_smashablesRespawn = true;
    [Category("Other")]
    public bool SmashablesRespawn
    {
        get { return m_smashablesRespawn; }
        set { m_smashablesRespawn = value; }
    }

    [Category("Networking")]
    public void TeamInfo()
    {
        // Builds a new RaiseEventOptions object instead of using Default.
        PhotonNetwork.RaiseEvent(56, null, true, new RaiseEventOptions());
    }

    bool m_allInventoryItems;
    [Category("Inventory")]
    public bool AllInventoryItems
    {
        get { return m_allInventoryItems; }
        set { m_allInventoryItems = value; }
    }

    [Category("Inventory")]
    public void Give5000Coins()
    {
        Bootstrap.Instance.PlayfabManager.Give5000Coins();
    }

    [Category("Inventory")]
    public void Give100Gems()
    {
        Bootstrap.Instance.PlayfabManager.Give100Gems();
    }

    [Category("Inventory")]
    public void RevokeAllCars()
    {
        Bootstrap.Instance.PlayfabManager.RevokeAllCars();
    }

    [Category("Other")]
    public void ToggleOverdraw()
    {
        Game.Instance.Camera.ToggleOverdraw();
    }

    bool m_infiniteAmmo;
    [Category("Weapons")]
    public bool InfiniteAmmo
    {
        get { return m_infiniteAmmo; }
        set { m_infiniteAmmo = value; }
    }

    bool m_selfTarget;
    [Category("Weapons")]
    public bool SelfTarget
    {
        get { return m_selfTarget; }
        set { m_selfTarget = value; }
    }

    [Category("Weapons")]
    public void DebugFire()
    {
        // Only fires when the local car holds a weapon.
        if (Car.LocalPlayerCar.m_currentWeapon != null)
        {
            Car.LocalPlayerCar.m_currentWeapon.Fire();
        }
    }

    [Category("Weapons")]
    public void GiveShield()
    {
        // Raises event code 104 and also deploys a shield on the local car with the argument
        // 20.0f.
        PhotonNetwork.RaiseEvent(104, null, true, RaiseEventOptions.Default);
        Car.LocalPlayerCar.DeployShield(20.0f);
    }

    [Category("Weapons")]
    public void GivePeashooter()
    {
        // GiveWeapon looks the weapon up by name, so these strings must match the names it
        // expects.
        Car.LocalPlayerCar.GiveWeapon("WeaponPeashooter");
    }

    [Category("Weapons")]
    public void GiveShotgun()
    {
        Car.LocalPlayerCar.GiveWeapon("WeaponShotgun");
    }

    [Category("Weapons")]
    public void GiveRockets()
    {
        Car.LocalPlayerCar.GiveWeapon("WeaponRockets");
    }

    [Category("Weapons")]
    public void GiveLaser()
    {
        Car.LocalPlayerCar.GiveWeapon("WeaponLaser");
    }

    [Category("Weapons")]
    public void AlwaysMiss()
    {
        PhotonNetwork.RaiseEvent(102, null, true, RaiseEventOptions.Default);
    }

    [Category("XP")]
    public void Give1000XP()
    {
        // The XP helpers differ only in the amount passed to GiveXP.
        Bootstrap.Instance.PlayfabManager.GiveXP(1000);
    }

    [Category("XP")]
    public void Give2000XP()
    {
        Bootstrap.Instance.PlayfabManager.GiveXP(2000);
    }

    [Category("XP")]
    public void Give5000XP()
    {
        Bootstrap.Instance.PlayfabManager.GiveXP(5000);
    }

    [Category("XP")]
    public void Give10000XP()
    {
        Bootstrap.Instance.PlayfabManager.GiveXP(10000);
    }

    [Category("IAP")]
    public void FixReceipts()
    {
        // LogReceipts receives the counts. For example, 2 fixed out of 3 logs "Fixed 2 out of 3".
        Bootstrap.Instance.PlayfabManager.RetryFailedReceipts(LogReceipts);
    }

    void LogReceipts(int fixedAmount, int totalAmount)
    {
        Debug.Log("Fixed " + fixedAmount + " out of " + totalAmount);
    }

    [Category("IAP")]
    public void RefreshReceipts()
    {
        Bootstrap.Instance.Purchaser.RefreshReceipts();
    }

    bool m_disableFirstPlace;
    [Category("Other")]
    public bool DisableFirstPlace
    {
        get { return m_disableFirstPlace; }
        set { m_disableFirstPlace = value; }
    }

    bool m_disableErrors;
    [Category("Other")]
    public bool DisableErrors
    {
        get { return m_disableErrors; }
        set { m_disableErrors = value; }
    }

    bool m_failPurchases;
    [Category("IAP")]
    public bool FailPurchases
    {
        get { return m_failPurchases; }
        set { m_failPurchases = value; }
    }

    [Category("IAP")]
    public void ClearReceipts()
    {
        Bootstrap.Instance.PlayfabManager.ClearPlayerPrefReceipts();
    }

    [Category("Popups")]
    public void ClearPopus()
    {
        // StarterPackSeen is set back to 0 rather than deleted, Rated is removed, and Save writes
        // both changes to disk.
        PlayerPrefs.SetInt("StarterPackSeen", 0);
        PlayerPrefs.DeleteKey("Rated");
        PlayerPrefs.Save();
    }
}
