using UnityEngine;

/// <summary>
/// The object of the first scene, kept across scenes. It carries the managers, which the rest of
/// the game reaches through Bootstrap.Instance.
/// </summary>
public class Bootstrap : MonoBehaviour
{
	public static Bootstrap Instance;

	public PropCarMakeModelList m_carMakeModelList;

	[SerializeField]
	private string m_androidStoreURL;
	[SerializeField]
	private string m_iosStoreURL;

	// Team to join once the tutorial is finished; -1 when no tutorial join is pending.
	[HideInInspector]
	public int m_tutorialJoinTeam = -1;

	// The car that wrecked the player in the last match.
	[HideInInspector]
	public CarInstanceDefinition m_killerDefinition;

	private PlayfabManager m_playfabManager;
	private InventoryManager m_inventoryManager;
	private RewardManager m_rewardManager;
	private AdManager m_adManager;
	private Purchaser m_purchaser;
	private ComboManager m_comboManager;
	private PhotonManager m_photonManager;
	private FacebookManager m_facebookManager;
	private MasterPlaylist m_masterPlaylist;

	public PlayfabManager PlayfabManager { get { return Get(ref m_playfabManager); } }
	public InventoryManager InventoryManager { get { return Get(ref m_inventoryManager); } }
	public RewardManager RewardManager { get { return Get(ref m_rewardManager); } }
	public AdManager AdManager { get { return Get(ref m_adManager); } }
	public Purchaser Purchaser { get { return Get(ref m_purchaser); } }
	public ComboManager ComboManager { get { return Get(ref m_comboManager); } }
	public PhotonManager PhotonManager { get { return Get(ref m_photonManager); } }
	public FacebookManager FacebookManager { get { return Get(ref m_facebookManager); } }
	public MasterPlaylist MasterPlaylist { get { return Get(ref m_masterPlaylist); } }

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// The managers sit on this object; each is looked up once, on first use.
	private T Get<T>(ref T cached) where T : Component
	{
		if (cached == null)
			cached = GetComponent<T>();
		return cached;
	}

	public void OpenMarketPage()
	{
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			Application.OpenURL(m_iosStoreURL);
		else
			Application.OpenURL(m_androidStoreURL);
	}

	/// <summary>
	/// Sends the player through the tutorial again: the team choice afterwards rejoins the
	/// current team (FinishTutorial sends it as OldTeam).
	/// </summary>
	public void DebugGoToTutorial()
	{
		m_tutorialJoinTeam = PlayfabManager.Team;
	}
}
