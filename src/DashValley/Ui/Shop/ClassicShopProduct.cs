/*
 * Handles clicks on a skin tile that an achievement unlocks. A click previews the skin, then
 * equips it if owned or shows the achievement that unlocks it; owned tiles also show a sun frame.
 * The controller's shared IsChangingSkin flag keeps tiles from acting at the same time, and every
 * path clears it, including the async success and failure branches.
 */
using DashValley.Ui.Shop;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using UnityEngine;

namespace DashValley.Ui.Shop
{
    public class ClassicShopProduct : MyCustomShopProductComponent
    {
        [SerializeField] private GameObject frameSun;
        
        public ClassicShopProduct(ShopProduct product) : base(product) {}
        private void Start()
        {
            // When the page creates this tile it calls Init right away, which already added the
            // base click handler, so a click runs that last-click logic before this handler.
            _button.onClick.AddListener(EquipOrDispAchievement);
        }

        private void EquipOrDispAchievement()
        {
            _myShopController.SetAchievementDescriptionText(string.Empty);
            // The description is cleared before the lock check, so a click during a pending change
            // still hides it.
            if (_myShopController.IsChangingSkin) return;

            _playerSkinController.SetPreviewSkin(Product.ProductId);
            _myShopController.IsChangingSkin = true;
            
            if (LocalIsOwned)
            {
                Equip();
            }
            else
            {
                DispAchievement();
            }
        }

        public override void Draw(bool force)
        {
            base.Draw(force);
            // force is passed as base Draw's local flag, so true repaints from local state without
            // re-reading the product.
            frameSun.SetActive(LocalIsOwned);
        }

        private void Equip()
        {
            _myShopController.LocalActivateProduct(this);
            _playerSkinController.SetSkin(Product.ProductId);
            _playerParticleSystem.Play();
            _myShopController.IsChangingSkin = false;
        }

        private void DispAchievement()
        {
            Product.GetAchievementThreshold(false).Then(achievement =>
            {
                _myShopController.SetAchievementDescriptionText(achievement.Description);
                _myShopController.DrawAllShopProductComponent(true); 
                _myShopController.IsChangingSkin = false;
            }).Catch(err =>
            {
                Debug.LogError(err);
                _myShopController.DrawAllShopProductComponent(true); 
                _myShopController.IsChangingSkin = false;
            });
        }
    }
}
