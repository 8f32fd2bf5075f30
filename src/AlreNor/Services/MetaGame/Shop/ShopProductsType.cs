/*
 * Kinds of shop product: Classic, Rewarded and Noads.
 */
namespace AlreNor.Services.MetaGame.Shop
{
    public enum ShopProductsType
    {
        Classic,
        Rewarded,
        Noads,
    }
}
