/*
 * Category lists, activation and unlocking all go through CloudClient, and each product in an
 * answer passes through FromJson before callers see it.
 */
using System.Collections.Generic;
using AlreNor.Libs.JSON;
using AlreNor.Services.GamingCloud;
using RSG;

namespace AlreNor.Services.MetaGame.Shop
{
    // The shop on the server. Every answer updates the one ShopProduct kept per id, so whoever holds it sees the new state.
    public static class ShopController
    {
        private static readonly Dictionary<string, ShopProduct> _products = new Dictionary<string, ShopProduct>();

        /// <summary>
        /// Looks up the cache by the id field and creates the entry only on first sight; for
        /// example, two answers both with id a yield the same object, with the later answer's
        /// fields overwriting the earlier ones.
        /// </summary>
        internal static ShopProduct FromJson(JSONNode json)
        {
            string productId = json["id"];
            ShopProduct product;
            if (!_products.TryGetValue(productId, out product))
            {
                product = new ShopProduct(productId);
                _products[productId] = product;
            }
            product.Update(json);
            return product;
        }

        public static IPromise<ShopCategory> GetCategory(string name)
        {
            return CloudClient.Send("shop/category", new JSONObject().Add("name", name)).Then(json =>
            {
                var category = new ShopCategory();
                foreach (var item in json["products"].Children)
                {
                    var product = FromJson(item);
                    // Category is set from the requested name only here; ActivateProduct relies on
                    // it to find siblings.
                    product.Category = name;
                    // Keyed by id, so a duplicate id in one answer keeps a single entry.
                    category.Products[product.ProductId] = product;
                }
                return category;
            });
        }

        // Only an owned product can be activated; the others of its category are deactivated.
        public static IPromise<ShopProduct> ActivateProduct(ShopProduct product)
        {
            return Send("shop/activate", product).Then(activated =>
            {
                // Siblings are switched off locally only after the server confirms, and only among
                // products already cached.
                foreach (var other in _products.Values)
                {
                    if (other != activated && other.Category == activated.Category)
                        other.Activated = false;
                }
                return activated;
            });
        }

        public static IPromise<ShopProduct> UnlockProduct(ShopProduct product)
        {
            return Send("shop/unlock", product);
        }

        private static IPromise<ShopProduct> Send(string route, ShopProduct product)
        {
            // The answer is the product itself.
            return CloudClient.Send(route, new JSONObject().Add("productId", product.ProductId)).Then(json => FromJson(json));
        }
    }

    public class ShopCategory
    {
        public Dictionary<string, ShopProduct> Products { get; } = new Dictionary<string, ShopProduct>();
    }
}
