using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace DashValley.Ui.Shop
{
    /// <summary>
    /// Announces one newly unlocked skin; its button opens the shop on that skin's page.
    /// </summary>
    public class NewUniqueSkinPopup : MonoBehaviour
    {
        public Text _name;
        public Image _icon;

        private ShopProduct _skin;

        public void DispPopup(ShopProduct skin)
        {
            _skin = skin;
            gameObject.SetActive(true);
            _name.text = skin.Name;
            skin.GetIcon().Then(sprite => { _icon.sprite = sprite; });
        }

        public void ShowInShop()
        {
            gameObject.SetActive(false);
            MyUIController.Instance.DispShopMenu(_skin);
        }
    }
}
