using DashValley.Ui.Shop;
using UnityEngine;

/// <summary>
/// Shows a screen, then the first queued new skin on top of it.
/// </summary>
public class MyPopupManager : MonoBehaviour
{
    public static MyPopupManager Instance;

    public MyShopController _shopController;
    public NewUniqueSkinPopup _newUniqueSkinPopup;

    private void Awake()
    {
        Instance = this;
    }

    public void GlobalDispPopup(GameObject screen)
    {
        screen.SetActive(true);
        var newSkins = _shopController.NewSkinList;
        if (newSkins.Count == 0) return;
        var skin = newSkins[0];
        newSkins.RemoveAt(0);
        _newUniqueSkinPopup.DispPopup(skin);
    }
}
