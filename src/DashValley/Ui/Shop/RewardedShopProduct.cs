/*
 * Shop tile for a skin unlocked by watching a rewarded ad. While the tile is unowned, a coroutine
 * polls every half second and switches between a ready indicator and a loading indicator, caching
 * the result in _isRewardedReady. A click previews the skin, then equips it if owned or plays the
 * ad and equips the skin once the ad reports it unlocked. Draw repaints the background and
 * indicators by ownership on top of the base drawing.
 */
using AlreNor.Services.ExternalServices.Ads;
using AlreNor.Services.MetaGame.Shop;
using RSG;
using System.Collections;
using UnityEngine;

namespace DashValley.Ui.Shop
{
    public class RewardedShopProduct : MyCustomShopProductComponent
    {
        private string _achievementText;
        [SerializeField] private GameObject _rewardedIndication;
        [SerializeField] private GameObject _rewardedLoading;
        private Color _unlockedColor = new Color(0, 0, 0, 0.5f);
        [SerializeField] private Color _lockedColor;
        private bool _isRewardedReady = false;

        public RewardedShopProduct(ShopProduct product) : base(product)
        {
        }

        private void Start()
        {
            _button.onClick.AddListener(EquipOrWatchRewarded);
            StopAllCoroutines();
            // LocalIsOwned is already set by the Draw call inside Init, which the page makes right
            // after instantiating the tile and before Start runs.
            if (!LocalIsOwned)
                StartCoroutine(UpdateRewardedIndication());
        }

        private IEnumerator UpdateRewardedIndication()
        {
            // Realtime waits keep polling while Time.timeScale is 0. The loop ends once a draw
            // sets LocalIsOwned, then hides both indicators.
            var wait = new WaitForSecondsRealtime(0.5f);
            while (!LocalIsOwned)
            {
                if (Application.internetReachability == NetworkReachability.NotReachable ||
                    !AdsCenter.Instance.IsRewardedReady)
                {
                    LoadingRewarded();
                }
                else
                {
                    RewardedReady();
                }
                yield return wait;
            }

            _rewardedIndication.SetActive(false);
            _rewardedLoading.SetActive(false);
        }

        private void LoadingRewarded()
        {
            _rewardedIndication.SetActive(false);
            _rewardedLoading.SetActive(true);
            _isRewardedReady = false;
        }

        private void RewardedReady()
        {
            _rewardedIndication.SetActive(true);
            _rewardedLoading.SetActive(false);
            _isRewardedReady = true;
        }

        public override void Init(ShopProduct _product)
        {
            // Replaces the field initializer's 0.5 alpha before base.Init draws the tile.
            _unlockedColor = new Color(0, 0, 0, 0.4f);
            _rewardedLoading.SetActive(false);
            base.Init(_product);
            _achievementText = _product.ProductId + "Rewarded";
        }

        private void EquipOrWatchRewarded()
        {
            _myShopController.SetAchievementDescriptionText(string.Empty);
            if (_myShopController.IsChangingSkin) return;

            _playerSkinController.SetPreviewSkin(Product.ProductId);
            _myShopController.IsChangingSkin = true;

            if (LocalIsOwned)
            {
                Equip();
            }
            else
            {
                WatchSkinRewarded();
            }
        }

        private void Equip()
        {
            _myShopController.LocalActivateProduct(this);
            _playerSkinController.SetSkin(Product.ProductId);
            
            // refresh preview skin if skin was already owned
            _playerSkinController.SetPreviewSkin(Product.ProductId);
            
            _playerParticleSystem.Play();
            _myShopController.IsChangingSkin = false;
        }

        private void WatchSkinRewarded()
        {
            // The cached poll result gates the click, and the live check below covers a change
            // within the last half second.
            if (!_isRewardedReady)
            {
                _myShopController.IsChangingSkin = false;
                return;
            }

            if (Application.internetReachability != NetworkReachability.NotReachable && AdsCenter.Instance.IsRewardedReady)
            {
                MyGameController.Instance._myAdsManager.StartRewardedForShopProduct(Product).Then(unlocked =>
                {
                    if (unlocked)
                    {
                        // The non-local redraw refreshes LocalIsOwned from the product first, so
                        // LocalActivateProduct inside Equip sees the skin as owned.
                        MyShopController.Instance.DrawAllShopProductComponent();
                        Equip();
                    }
                });
            }
            
            // Cleared as soon as the ad is requested, not when its promise settles, so other tiles
            // can be clicked while the ad runs.
            _myShopController.IsChangingSkin = false;
        }

        private IEnumerator EquipAfter(float time)
        {
            // Uses unscaled time, like the polling loop.
            yield return new WaitForSecondsRealtime(time);
            Equip();
        }

        public override void Draw(bool local = false)
        {
            base.Draw(local);
            // The indicator shows on any unowned tile; if no ad is ready, the polling coroutine
            // switches to loading on its next tick.
            _rewardedIndication.SetActive(!LocalIsOwned);
            _productTitle.gameObject.SetActive(LocalIsOwned);
            switch (LocalIsOwned)
            {
                case true:
                    _background.color = _unlockedColor;
                    break;
                default:
                    _background.color = _lockedColor;
                    break;
            }

            // Sets the image back to opaque, overriding the 0.9 alpha the base gives a selected
            // tile.
            _productImage.color = new Color(1, 1, 1, 1f);
        }
    }
}
