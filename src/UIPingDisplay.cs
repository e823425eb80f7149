/*
 * Updates a ping label every frame with half of Photon's round-trip time, using integer division
 * and a localized format.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UIPingDisplay : MonoBehaviour {

    [SerializeField]
    private Text m_pingtext;

    private void Update()
    {
        string pingFormat = ScriptLocalization.Get("Ping Info");
        m_pingtext.text = string.Format(pingFormat, (PhotonNetwork.networkingPeer.RoundTripTime / 2).ToString());
    }
}
