/*
 * Base behaviour for a shop tile. Init links it to the enclosing shop controller and page, the
 * scene's player skin controller and particle wave. It then loads the tile's icon and registers
 * the tile in the controller's Slots list. Ownership and selection are copied into LocalIsOwned
 * and LocalIsActivated: Draw(false) refreshes them from the product before painting, while
 * Draw(true) paints the local values, so a selection made on the device shows before the server
 * confirms it. A second click on the tile that is already selected starts a stage.
 */
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace DashValley.Ui.Shop
{
    public class MyCustomShopProductComponent : ShopProductComponent
    {
        [SerializeField] private Color _borderColorUnlocked;
        [SerializeField] private Color _borderColorLocked;
        [SerializeField] private Color _borderColorSelected;
        [SerializeField] protected Text _productTitle;
        public bool IsLastClicked { get; set; } = false;

        [SerializeField] internal Image _productImage;
        [SerializeField] internal Image _background;
        [SerializeField] internal Image _border;

        protected ParticleSystem _playerParticleSystem;
        protected Button _button;

        protected MyShopController _myShopController;
        private CustomShopPage _customShopPage;
        public bool LocalIsOwned = false;
        public bool LocalIsActivated = false;
        protected PlayerSkinController _playerSkinController;

        public MyCustomShopProductComponent(ShopProduct product) : base(product) {}

        public override void Init(ShopProduct _product)
        {
            IsLastClicked = false;
            _myShopController = gameObject.GetComponentInParent<MyShopController>();
            _customShopPage = gameObject.GetComponentInParent<CustomShopPage>();
            // Both objects are looked up by exact name, so the scene must contain GameObjects
            // named Player and ParticleWave.
            _playerSkinController = GameObject.Find("Player").GetComponent<PlayerSkinController>();
            _playerParticleSystem = GameObject.Find("ParticleWave").GetComponent<ParticleSystem>();
            
            _button = gameObject.GetComponent<Button>();
            if (_button == null) {_button = gameObject.AddComponent<Button>();}
            
            base.Init(_product);
            _productTitle.text = string.Empty;
            
            _product.GetIcon()
                .Then(sprite => _productImage.sprite = sprite);
            
            _myShopController.Slots.Add(this);

            _button.onClick.AddListener(() =>
            {
                // This check runs before LastClickedProduct marks the tile, so the first click on
                // the selected tile only marks it and the second click starts play.
                if(IsLastClicked && LocalIsActivated) {
                    MyShopController.Instance.UpdateFromServer();
                    MyGameController.Instance.SetGameModeFromId(0);
                    MyUIController.Instance.StartStage();
                }
                _myShopController.LastClickedProduct(this);
            });
            
            Draw();
        }

        public virtual void Draw(bool local = false)
        {
            if (!local) {UpdateFromServer();}
            
            if (LocalIsOwned)
            {
                _productImage.color = new Color(1, 1, 1, 1f);
                _background.color = new Color(0, 0, 0 , 0.4f);
                _border.color = _borderColorUnlocked;
                _productTitle.text = "complete";
            }
            else
            {
                _productImage.color = new Color(1, 1, 1, 1f);
                _background.color = new Color(0.05f, 0.66f, 0.4f, 1);
                _border.color = _borderColorLocked;
                _productTitle.text = string.Empty;
            }

            // Selection is applied after ownership and overrides its image alpha, border and
            // title, so an owned, selected tile reads "selected" rather than "complete".
            if (LocalIsActivated)
            {
                _productImage.color = new Color(1, 1, 1, 0.9f);
                _border.color = _borderColorSelected;
                _productTitle.text = "selected";
            }
        }

        private void UpdateFromServer()
        {
            LocalIsOwned = Product.IsOwned;
            LocalIsActivated = Product.Activated;
        }

        /// <summary>
        /// Asks the shop service to activate the product. On success it sets the player skin and
        /// preview to the returned product, and every tile redraws from server state. The
        /// description panel is hidden at once, not when the request completes.
        /// </summary>
        public void Activate()
        {
            ShopController.ActivateProduct(Product).Then(activated =>
            {
                _playerSkinController.SetSkin(activated.ProductId);
                _playerSkinController.SetPreviewSkin(activated.ProductId);
                _myShopController.DrawAllShopProductComponent();
            }).Catch(err =>
            {
                Debug.LogError(err);
                _myShopController.DrawAllShopProductComponent();
            });
            
            _myShopController.SetAchievementDescriptionText(string.Empty);
        }
    }
}
