using UnityEngine;

public class UIGoToURL : MonoBehaviour {
    [SerializeField]
    private string m_email;
    [SerializeField]
    private string m_subject;

	public void GoToURL() {
		//playeremail
		string url = "mailto:" + m_email 
			+ "?subject=" + WWW.EscapeURL(Bootstrap.Instance.PlayfabManager.Nickname ?? string.Empty).Replace("+","%20")
			+":%20" + WWW.EscapeURL(m_subject).Replace("+","%20")
			+ "&body=%0A%0A---PlayerInfo---%0APlayer%20ID:%20" + WWW.EscapeURL(Bootstrap.Instance.PlayfabManager.PlayFabID.ToString())
			+ "%0APlatform:%20" + WWW.EscapeURL(SystemInfo.deviceModel).Replace("+","%20")
			+ "%0AOS:%20" + WWW.EscapeURL(SystemInfo.operatingSystem).Replace("+","%20");
		
		print (url);
	
		#if UNITY_EDITOR
		#else
		Application.OpenURL(url);
		#endif
	}

    public void SimpleLink(string url) {
        Application.OpenURL(url);
    }
}
