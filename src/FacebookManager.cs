using UnityEngine;
using Facebook.Unity;

/// <summary>
/// The Facebook account the player is signed in with, if any.
/// </summary>
public class FacebookManager : MonoBehaviour
{
	/// <summary>
	/// The signed-in Facebook user's id; null when not logged in.
	/// </summary>
	public string LoggedInID
	{
		get { return AccessToken.CurrentAccessToken.UserId; }
	}
}
