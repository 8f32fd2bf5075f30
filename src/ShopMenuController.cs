/*
 * Shows or hides the shop menu; showing it for a product also scrolls the snap view to the first
 * screen whose category tag is among the product's tags.
 */
using System.Collections.Generic;
using AlreNor.Services.MetaGame.Shop;
using UnityEngine;
using UnityEngine.UI.Extensions;
using DashValley.Ui.Shop;
public class ShopMenuController : MonoBehaviour {
    [SerializeField]
    private HorizontalScrollSnap _horizontalScrollSnap;

    public void Disp()
    {
        gameObject.SetActive(true);
        
    }
    public void Hide(){
        gameObject.SetActive(false);

    }

    public void Disp(ShopProduct sp){
        gameObject.SetActive(true);
        FindPageFromShopProductCathegoryTag(sp.Tags);
    }

    void FindPageFromShopProductCathegoryTag(List<string> spTags){
        var screensContainer = _horizontalScrollSnap._screensContainer;

        for (int i = 0; i < screensContainer.transform.childCount; i++)
        {
            // Moves to each screen before testing it, so the loop stops on the matching one, or on
            // the last screen if none matches.
            _horizontalScrollSnap.GoToScreen(i);
            var page = screensContainer.transform.GetChild(i)
                                        .GetComponent<CustomShopPage>();
            if(spTags.Contains(page.CathegoryTag)){
                break;
            }
        }
    }

}
