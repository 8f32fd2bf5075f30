/*
 * Asks the server for the player's profile, or links a Facebook login, and wraps each answer in a
 * Profile read from its anonymous field.
 */
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using Facebook.Unity;
using RSG;

namespace AlreNor.Services.MetaGame
{
    public static class Account
    {
        public static IPromise<Profile> GetProfile()
        {
            return CloudClient.Send("account/profile").Then(json => new Profile(json));
        }

        // Links the player to the Facebook account: the profile is no longer anonymous.
        public static IPromise<Profile> LoginWithFacebook(ILoginResult login)
        {
            // A result without an access token sends a null token rather than throwing.
            var body = new JSONObject().Add("token", login.AccessToken?.TokenString);
            return CloudClient.Send("account/facebook", body).Then(json => new Profile(json));
        }
    }

    public class Profile
    {
        public bool IsAnonymous { get; }

        internal Profile(JSONNode json)
        {
            IsAnonymous = json["anonymous"];
        }
    }
}
