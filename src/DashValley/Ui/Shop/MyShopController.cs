/*
 * Builds the shop's pages from three parallel inspector lists and coordinates every product tile
 * registered in Slots. Init creates one page and one pagination dot per entry of
 * _productContainerType, picking the prefab by type; the pages load their tiles when the
 * controller's object is next enabled. Tiles call back here to redraw all tiles, select a skin
 * locally, track the last clicked tile and show achievement text. IsChangingSkin is the lock they
 * share while a skin change runs. CustomShopPage keeps the skin-category products tagged for its
 * page, and its subclasses build one tile per product.
 */
using AlreNor.Services.ExternalServices.IAP;
using AlreNor.Services.MetaGame.Shop;
using AlreNor.Tools.Extensions;
using RSG;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Services.DevTools.Event;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace DashValley.Ui.Shop
{
    public class MyShopController : MonoBehaviour
    {
        /// <summary>
        /// Set by the first instance to run Awake; tiles reach the controller through it.
        /// </summary>
        public static MyShopController Instance;
        [SerializeField] private Transform _shopPageContainer;
        [SerializeField] private GameObject _achievementDescriptionPanel;
        [SerializeField] private Transform _paginationContainer;
        [SerializeField] private NewUniqueSkinPopup _newUniqueSkinPopup;
        [SerializeField] private GameObject _classicShopPage;
        [SerializeField] private GameObject _rewardedShopPage;
        [SerializeField] private GameObject _noadsShopPage;
        private readonly List<CustomShopPage> _shopPages = new List<CustomShopPage>();
        [SerializeField] private List<string> _productContainerTitle = new List<string>();
        [SerializeField] private List<ShopProductsType> _productContainerType = new List<ShopProductsType>();
        [SerializeField] private List<string> _productContainerCathegoryTag = new List<string>();

        public List<MyCustomShopProductComponent> Slots;
        [HideInInspector] public bool IsChangingSkin = false;
        public List<ShopProduct> NewSkinList = new List<ShopProduct>();
        
        void Awake()
        {
            // A later instance only logs and leaves Instance pointing at the first one.
            if (Instance != null)
            {
                Debug.LogWarning("More than one instance of MyShopController found");
                return;
            }

            Instance = this;
        }

        public void Init()
        {
            Debug.Log("SHEEPLOG :: My Shop Controller Init()");
            // Activating the object fires OnEnable at once, which reloads whatever pages
            // _shopPages still holds from an earlier Init (none on the first call) before they are
            // cleared below.
            gameObject.SetActive(true);
            
            foreach (GameObject child in _shopPageContainer.gameObject.GetChildren())
            {
                // Destroy takes effect at the end of the frame, so the old pages and dots still
                // exist while the new ones are added beside them.
                Destroy(child);
            }
            foreach (GameObject child in _paginationContainer.gameObject.GetChildren())
            {
                Destroy(child);
            }
            _shopPages.Clear();
            
            // The title and tag lists are read with the same index, so each needs at least as many
            // entries as the type list; a type matching none of the three cases creates no page
            // and no dot.
            for (int i = 0; i < _productContainerType.Count; i++)
            {
                if (_productContainerType[i] == ShopProductsType.Classic)
                {
                    InitClassicShopPage(_productContainerTitle[i], _productContainerCathegoryTag[i]);
                } 
                
                if (_productContainerType[i] == ShopProductsType.Rewarded)
                {
                    InitRewardedShopPage(_productContainerTitle[i], _productContainerCathegoryTag[i]);
                }

                if (_productContainerType[i] == ShopProductsType.Noads)
                {
                    InitNoadsPage(_productContainerTitle[i], _productContainerCathegoryTag[i]);
                }
            }
           
            // The pages built here get their tiles only on the next OnEnable, when the shop is
            // shown.
            gameObject.SetActive(false);
        }

        private void InitClassicShopPage(string title, string tag)
        {
            // Adds exactly one pagination dot per page so dots and pages stay in step. The
            // rewarded and no-ads variants below differ only in the prefab they instantiate.
            var go = Instantiate(_classicShopPage, _shopPageContainer);
            go.name = title;
            var shopPage = go.GetComponent<CustomShopPage>();
            Instantiate<GameObject>(shopPage.PaginationDotPrefab, _paginationContainer);
            _shopPages.Add(shopPage);
            shopPage.InitData(title, tag); 
        }
        
        
        private void InitRewardedShopPage(string title, string tag)
        {
            var go = Instantiate(_rewardedShopPage, _shopPageContainer);
            go.name = title;
            var shopPage = go.GetComponent<CustomShopPage>();
            Instantiate<GameObject>(shopPage.PaginationDotPrefab, _paginationContainer);
            _shopPages.Add(shopPage);
            shopPage.InitData(title, tag);
        }
        
        private void InitNoadsPage(string title, string tag)
        {
            var go = Instantiate(_noadsShopPage, _shopPageContainer);
            go.name = title;
            var shopPage = go.GetComponent<CustomShopPage>();
            Instantiate<GameObject>(shopPage.PaginationDotPrefab, _paginationContainer);
            _shopPages.Add(shopPage);
            shopPage.InitData(title, tag);
        }

        /// <summary>
        /// Each page clears and reloads its product components; Init empties the _shopPages list
        /// first, so only its own pages are in it.
        /// </summary>
        private void InitProductContainers()
        {
            foreach (var shopPage in _shopPages)
            {
                shopPage.InitProducts();
            }
        }

        public void UpdateFromServer()
        {
            // Sends activation again for each tile whose local flag marks it selected; each
            // Activate call redraws all tiles when its request settles.
            foreach (var slot in Slots)
            {
                if (!slot.LocalIsActivated) continue;
                slot.Activate();
            }
        }

        public void DrawAllShopProductComponent(bool local = false, bool coroutine = false)
        {
            // Coroutine mode draws one slot per frame; StartCoroutine only works while this object
            // is active.
            if (coroutine)
            {
                StartCoroutine(DrawAllCoroutine(local));
            }
            else
            {
                DrawAll(local);
            }
        }
        
        
        public void NewSkinUnlock(ShopProduct skin, bool activePopUpInstant = false)
        {
            // The newSkinUnlock event fires in both branches; only the instant case shows the
            // popup, otherwise the skin is queued in NewSkinList.
            if (activePopUpInstant)
            {
                _newUniqueSkinPopup.DispPopup(skin);
                EventDispatcher.Trigger("newSkinUnlock", skin);
            }
            else
            {
                EventDispatcher.Trigger("newSkinUnlock", skin);
                NewSkinList.Add(skin);
            }
        }

        public void SetAchievementDescriptionText(string description)
        {
            // Only the exact empty string hides the panel; any other value, null included, shows
            // it and sets its first TextMeshPro child.
            if(description == string.Empty)
            {
                _achievementDescriptionPanel.SetActive(false);
                return;
            }

            _achievementDescriptionPanel.SetActive(true);
            _achievementDescriptionPanel.GetComponentInChildren<TextMeshProUGUI>().SetText(description);   
        }

        private void DrawAll(bool local)
        {
            // Slots can still hold tiles destroyed when pages reload; Unity's overloaded ==
            // reports those as null, so they are skipped.
            foreach (var s in Slots)
            {
                if (s != null)
                {
                    s.Draw(local);
                }
            }
        }

        IEnumerator DrawAllCoroutine(bool local)
        {
            Debug.Log("Draw");
            foreach (var slot in Slots)
            {
                if (slot != null)
                {
                    slot.Draw(local);
                }
                // The yield sits outside the null check, so 10 slots take 10 frames even if some
                // are skipped.
                yield return null;
            }
        }
        

        void OnEnable()
        {
            // Reloads each page's tiles, then redraws from server state. The redraw covers tiles
            // already in Slots; tiles created later, when product requests complete, draw
            // themselves in their own Init.
            InitProductContainers();
            DrawAllShopProductComponent();
        }


        public void LocalActivateProduct(MyCustomShopProductComponent product)
        {
            Debug.Log("LocalActivateProduct " + product.LocalIsOwned);
            // Unowned products are ignored. Otherwise selection is exclusive: every slot's flag is
            // cleared before this one is set, and the redraw uses local=true so the product's
            // server Activated values don't overwrite the choice.
            if (!product.LocalIsOwned) {return;}
            
            Slots.ForEach(s =>
            {
                s.LocalIsActivated = false;
            });
            product.LocalIsActivated = true;
                
            DrawAllShopProductComponent(true);
        }


        public void LastClickedProduct(MyCustomShopProductComponent product)
        {
            // The same single-selection pattern for the last clicked tile, which drives the
            // second-click-to-play check in the tile's click handler.
            Slots.ForEach(s => { s.IsLastClicked = false; });
            product.IsLastClicked = true;
        }
    }
}

namespace DashValley.Ui.Shop
{
    /// <summary>
    /// Base page: InitData sets the title and tag, subclasses implement InitProducts, and
    /// GetProducts supplies the products tagged for this page.
    /// </summary>
    public abstract class CustomShopPage : MonoBehaviour
    {
        [FormerlySerializedAs("_titleTMPro")] [SerializeField] private TextMeshProUGUI _titleTmPro;
        /// <summary>
        /// Matched against each product's Tags in GetProducts; a tag that no product carries leaves
        /// the page empty.
        /// </summary>
        [SerializeField] public string CathegoryTag;
        public string AchievementText { get; set; }
        [HideInInspector] public List<ShopProduct> ShopProducts;
        [HideInInspector] public ShopProductsType ProductsType;

        public GameObject ProductsContainer;
        public GameObject PaginationDotPrefab;

        public abstract void InitProducts();

        private void SetTitle(string newTitle)
        {
            _titleTmPro.SetText(newTitle);
        }

        private void SetCathegoryTag(string cathegoryTag)
        {
            CathegoryTag = cathegoryTag;
        }

        public void InitData(string title, string cathegoryTag)
        {
            SetTitle(title);
            SetCathegoryTag(cathegoryTag);
        }

        /// <summary>
        /// Keeps the skin-category products whose Tags contain CathegoryTag. On failure it logs the
        /// error and still resolves with the list collected so far (empty if the category request
        /// failed), so callers just build fewer tiles; ShopProducts is only updated on success.
        /// </summary>
        internal IPromise<List<ShopProduct>> GetProducts()
        {
            List<ShopProduct> shopProductFilter = new List<ShopProduct>();
            
            return ShopController.GetCategory("skin")
                .Then(category =>
                {
                    foreach (var item in category.Products.Values)
                    {
                        if (item.Tags.Contains(CathegoryTag))
                        {
                            shopProductFilter.Add(item);
                        }
                    }

                    ShopProducts = shopProductFilter;
                    return shopProductFilter;
                })
                .Catch(err =>
                {
                    Debug.LogError("GetCategory error : " + err);
                    return shopProductFilter;
                });
        }
    }
}

namespace DashValley.Ui.Shop
{
    public class ClassicShopPage : CustomShopPage
    {
        public GameObject ShopProductPrefab;

        /// <summary>
        /// Throws before touching the container if no prefab is set. Old tiles are destroyed, and
        /// new ones are built only when GetProducts resolves, one per product; errors in that chain
        /// are logged with Debug.Log.
        /// </summary>
        public override void InitProducts()
        {
            if (ShopProductPrefab == null)
            {
                throw new System.Exception("ShopProduct Prefab was not defined");
            }
            
            foreach (var child in ProductsContainer.GetChildren())
            {
                Destroy(child);
            }
            
            GetProducts().Then(shopProducts =>
                {
                    foreach (var shopProduct in shopProducts)
                    {
                        InitProduct(shopProduct);
                    }
                })
                .Catch(Debug.Log);
        }
        
        private void InitProduct(ShopProduct product)
        {
            var go = Instantiate(ShopProductPrefab, ProductsContainer.transform);

            var shopProductComponent =
                go.GetComponent<ShopProductComponent>();
            if (shopProductComponent == null)
            {
                throw new System.Exception(
                    "The ShopProduct Prefab does not have a ShopProductComponent script attached");
            }
            
            // Init is virtual, so the tile class on the prefab runs its own setup, which also
            // registers the tile in the controller's Slots.
            shopProductComponent.Init(product);
        }
    }
}

namespace DashValley.Ui.Shop
{
    public class NoadsShopPage : CustomShopPage
    {
        public GameObject ShopProductPrefab;
        [SerializeField] private Button _noAdsButton;
        [SerializeField] private List<TextMeshProUGUI> _textPrices;

        /// <summary>
        /// The button starts the no-ads purchase. Price labels are filled from IAPManager's
        /// localized info; if that lookup returns null the labels keep their inspector text.
        /// </summary>
        void Start()
        {
            _noAdsButton.onClick.AddListener(() =>
            {
                MyGameController.Instance._myAdsManager.BuyNoAdsNoPromise();
            });
            
            var json = IAPManager.Instance.GetLocalizedInfos("com.alrenor.dashvalley.noads");
            if (json == null) return;
            foreach (var item in _textPrices)
            {
                item.SetText((string)json["localizedPriceString"]);
            }
        }

        /// <summary>
        /// Rebuilds tiles the same way as ClassicShopPage.InitProducts.
        /// </summary>
        public override void InitProducts()
        {
            if (ShopProductPrefab == null)
            {
                throw new System.Exception("ShopProduct Prefab was not defined");
            }
            
            foreach (var child in ProductsContainer.GetChildren())
            {
                Destroy(child);
            }
            
            GetProducts().Then(shopProducts =>
                {
                    foreach (var shopProduct in shopProducts)
                    {
                        InitProduct(shopProduct);
                    }
                })
                .Catch(Debug.Log);
        }
        
        private void InitProduct(ShopProduct product)
        {
            var go = Instantiate(ShopProductPrefab, ProductsContainer.transform);

            var shopProductComponent =
                go.GetComponent<ShopProductComponent>();
            if (shopProductComponent == null)
            {
                throw new System.Exception(
                    "The ShopProduct Prefab does not have a ShopProductComponent script attached");
            }

            shopProductComponent.Init(product);
        }
    }
}
