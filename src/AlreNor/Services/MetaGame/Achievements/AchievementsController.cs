using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Shop;
using RSG;

namespace AlreNor.Services.MetaGame.Achievements
{
    public static class AchievementsController
    {
        // Stores the user value on the server and claims every achievement of that key it reaches.
        public static IPromise<AchievementReward> SetUserValueAndClaim(string key, int value)
        {
            var body = new JSONObject().Add("key", key).Add("value", value);
            return CloudClient.Send("achievements/claim", body).Then(json =>
            {
                var reward = new AchievementReward();
                foreach (var item in json["products"].Children)
                    reward.Products.Add(ShopController.FromJson(item));
                return reward;
            });
        }
    }

    public class AchievementReward
    {
        // The products one claim unlocked; empty when none.
        public List<ShopProduct> Products { get; } = new List<ShopProduct>();
    }
}
