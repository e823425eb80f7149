// Stand-in for the Facebook SDK for Unity (Facebook.Unity): sign-in never happens, so the current
// access token holds no token string and no user, and every link made with it is refused.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; } = new AccessToken();

		public string TokenString { get; private set; } = string.Empty;

		public string UserId { get; private set; }
	}
}
