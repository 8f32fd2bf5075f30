// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in service: plain, no network, prints each event.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public string TokenString { get; internal set; }
    }

    public interface ILoginResult
    {
        AccessToken AccessToken { get; }
        string Error { get; }
        bool Cancelled { get; }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public AccessToken AccessToken { get; set; }
            public string Error { get; set; }
            public bool Cancelled { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] init");
            onInitComplete?.Invoke();
        }

        // Answers a token for the one local test user; an error before Init.
        public static void LogInWithReadPermissions(IEnumerable<string> perms, FacebookDelegate<ILoginResult> callback)
        {
            // perms is ignored, and a fixed token comes back at once with no login dialog, whereas
            // the Facebook SDK asks the user and can answer cancelled.
            var result = IsInitialized
                ? new LoginResult { AccessToken = new AccessToken { TokenString = "local-test-token" } }
                : new LoginResult { Error = "FB.Init was not called" };
            Console.WriteLine("[Facebook] login " + (result.Error ?? "local-test-user"));
            callback?.Invoke(result);
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // This only prints, while the Facebook SDK sends app events to Facebook.
            var list = parameters == null ? "" : string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value));
            Console.WriteLine($"[Facebook] {logEvent}{(valueToSum == null ? "" : " " + valueToSum)} {{{list}}}");
        }
    }
}
