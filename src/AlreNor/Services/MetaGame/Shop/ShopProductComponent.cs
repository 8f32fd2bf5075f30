/*
 * Holds the product a shop slot shows; Init replaces it, and subclasses can override Init to react
 * to the new product.
 */
using UnityEngine;

namespace AlreNor.Services.MetaGame.Shop
{
    // Base of a shop slot showing one product.
    public class ShopProductComponent : MonoBehaviour
    {
        public ShopProduct Product { get; protected set; }

        public ShopProductComponent(ShopProduct product)
        {
            Product = product;
        }

        public virtual void Init(ShopProduct product)
        {
            Product = product;
        }
    }
}
