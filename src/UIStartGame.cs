/*
 * Button handler that shows a prefilled blocking loading message, asks the Photon manager to join
 * a random room, and, only when a local player car exists, plays a menu sound keyed by that car's
 * make and model.
 */
using UnityEngine;

public class UIStartGame : MonoBehaviour
{
    public UIBlockingMessageManager m_messageManager;
    [SerializeField] private UIMenuGenericMessagePopUp m_loadingScreen;
    [SerializeField, MasterAudioBusGroup("Menu")] private MasterAudioCollection m_playAudioLink;

    public void JoinRandomRoom()
    {
        m_messageManager.CreatePrefilledMessage(m_loadingScreen);
        Bootstrap.Instance.PhotonManager.JoinRandomRoom();
        if (Car.LocalPlayerCar != null)
        {
            m_playAudioLink.Play(Car.LocalPlayerCar.m_carDefinition.m_carMakeAndModel.m_audioKey);
        }        
    }
}
