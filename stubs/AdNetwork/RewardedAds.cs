// Stand-in for the ad network's rewarded video: ready while the network is reachable, every ad watched to the end.
using System;
using UnityEngine;

namespace AdNetwork
{
    public static class RewardedAds
    {
        public static bool IsReady => Application.internetReachability != NetworkReachability.NotReachable;

        public static void Show(string placement, Action<bool> onClosed, Action<string> onFailed)
        {
            if (!IsReady)
            {
                Console.WriteLine("[AdNetwork] " + placement + ": not ready");
                onFailed?.Invoke("not ready");
                return;
            }
            Console.WriteLine("[AdNetwork] " + placement + ": rewarded ad watched to the end");
            onClosed?.Invoke(true);
        }
    }
}
