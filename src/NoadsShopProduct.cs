using DashValley.Ui.Shop;
using AlreNor.Services.MetaGame.Achievements.Model;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using RSG;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tile for a skin labelled legendary. A click previews it, then equips it if owned or shows the
/// achievement that unlocks it. The controller's IsChangingSkin flag is held until each path, async
/// ones included, finishes.
/// </summary>
public class NoadsShopProduct : MyCustomShopProductComponent
{
    public NoadsShopProduct(ShopProduct product) : base(product)
    {
    }

    private void Start()
    {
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
        // Unowned tiles replace the base's title with "LEGENDARY SKIN", even a selected one. Owned
        // titles pass through and are upper-cased, so "complete" becomes "COMPLETE" and "selected"
        // becomes "SELECTED".
        if (!LocalIsOwned)
        {
            _productTitle.text = "LEGENDARY SKIN";
        }
        _productTitle.text = _productTitle.text.ToUpper();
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
            // The local redraw repaints every tile from its current local flags without re-reading
            // server state.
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
