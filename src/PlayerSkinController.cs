using UnityEngine;

/// <summary>
/// Shows the skin child named after a product id, on the player or on the shop preview.
/// </summary>
public class PlayerSkinController : MonoBehaviour
{
    public Transform _skins;
    public Transform _previewSkins;

    public void SetSkin(string id)
    {
        Show(_skins, id);
    }

    public void SetPreviewSkin(string id)
    {
        Show(_previewSkins, id);
    }

    private static void Show(Transform skins, string id)
    {
        for (int i = 0; i < skins.childCount; i++)
        {
            var child = skins.GetChild(i);
            child.gameObject.SetActive(child.name == id);
        }
    }
}
