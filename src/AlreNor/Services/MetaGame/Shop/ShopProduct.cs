using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using AlreNor.Services.MetaGame.Achievements.Model;
using RSG;
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    // One object per product id (see ShopController), kept up to date with the server's answers.
    public class ShopProduct
    {
        public string ProductId { get; }
        public string Name { get; private set; }
        public List<string> Tags { get; } = new List<string>();
        public bool IsOwned { get; internal set; }
        public bool Activated { get; internal set; }
        internal string Category { get; set; }
        private string _icon;
        private Sprite _sprite;

        internal ShopProduct(string productId)
        {
            ProductId = productId;
        }

        internal void Update(JSONNode json)
        {
            Name = json["name"];
            _icon = json["icon"];
            IsOwned = json["owned"];
            Activated = json["activated"];
            Tags.Clear();
            foreach (var tag in json["tags"]?.Children ?? new List<JSONNode>())
                Tags.Add(tag);
        }

        // A blank sprite named after the icon (the art is not part of the project).
        public IPromise<Sprite> GetIcon()
        {
            if (_sprite == null)
                _sprite = new Sprite { name = _icon };
            return Promise<Sprite>.Resolved(_sprite);
        }

        // The achievement that grants this product, in the given claimed state; rejected when there is none.
        public IPromise<Achievement> GetAchievementThreshold(bool claimed)
        {
            var body = new JSONObject().Add("productId", ProductId).Add("claimed", claimed);
            return CloudClient.Send("achievements/threshold", body).Then(json => new Achievement(json));
        }
    }
}
