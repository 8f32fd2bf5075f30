/*
 * Guards Facebook SDK start-up and turns the SDK's callback login into a promise that LogIn
 * returns to callers.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using RSG;

namespace AlreNor.Tools.Facebook
{
    public class FbWraper
    {
        public static FbWraper Instance { get; } = new FbWraper();
        /// <summary>
        /// Set before FB.Init, so a second call made while the SDK is still initialising, before
        /// IsInitialized is true, returns early.
        /// </summary>
        private static bool _initStarted;

        // Initialises the Facebook SDK; later calls do nothing.
        public static void Init()
        {
            if (_initStarted || FB.IsInitialized)
                return;
            _initStarted = true;
            FB.Init();
        }

        // Rejected when the login fails or the player cancels it.
        public IPromise<ILoginResult> LogIn()
        {
            var promise = new Promise<ILoginResult>();
            FB.LogInWithReadPermissions(new List<string> { "public_profile", "user_friends" }, result =>
            {
                // A null result or any error text rejects first; only an error-free result is
                // checked for cancellation.
                if (result == null || !string.IsNullOrEmpty(result.Error))
                    promise.Reject(new Exception("Facebook login failed: " + result?.Error));
                else if (result.Cancelled)
                    promise.Reject(new Exception("Facebook login cancelled"));
                else
                    promise.Resolve(result);
            });
            return promise;
        }
    }
}
