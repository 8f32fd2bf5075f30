/*
 * Fills the apps page once at init: a sequence first waits until the feature image stops loading,
 * then requests the other apps, adds one icon per app under the list, grows the list height to fit
 * its rows and swaps the loader for the app container.
 */
using AlreNor.Services.DevTools;
using AlreNor.Services.MetaGame.CrossPromotion;
using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Extensions;
using RSG;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Hub
{
    public class AppsPage : AbstractPage
    {
        [SerializeField] private AppLineBehaviour AppIconPrefab;
        [SerializeField] private RectTransform AppList;
        [SerializeField] private GameObject AppContainer;
        [SerializeField] private CrossPromotionBehaviour FeatureImage;

        public override string Name
        {
            get
            {
                return "Apps";
            }
        }

        protected override void AfterInit()
        {
            Sequence.Create().AddAction(WaitForFeature()).AddAction(() =>
            {
                Canvas.ForceUpdateCanvases();
                GlobalAppManager.GetOtherApps()
                .ThenInMainThread(list =>
                {
                    foreach (var app in list)
                    {
                        var o = Instantiate(AppIconPrefab, Vector3.zero, Quaternion.identity, AppList);
                        o.Init(app);
                        o.transform.localPosition = Vector3.zero;
                        o.transform.localRotation = Quaternion.identity;
                    }
                    GridLayoutGroup newGrid = AppList.GetComponent<GridLayoutGroup>();
                    Vector2 newSize = AppList.sizeDelta;
                    // Rows assume three icons per row, rounded up: seven apps give ceil(7 / 3.0) =
                    // 3 rows.
                    int row = Mathf.CeilToInt(list.Count / 3.0f);
                    // Adds the height of all rows minus the spacing after the last row, plus the
                    // top padding, to the current list height.
                    newSize.y += ((newGrid.cellSize.y + newGrid.spacing.y) * row) - newGrid.spacing.y + newGrid.padding.top;
                    AppList.sizeDelta = newSize;
                    AppContainer.SetActive(true);
                    Canvas.ForceUpdateCanvases();
                    Loader.SetActive(false);

                }).Catch(err => Debug.LogError(err));
            }).Run();
        }

        IEnumerator WaitForFeature()
        {
            // Polls every 0.1 seconds; if IsLoading is already false the wait ends at once.
            var wait = new WaitForSeconds(0.1f);
            while (FeatureImage.IsLoading) yield return wait;   
        }
    }
}
