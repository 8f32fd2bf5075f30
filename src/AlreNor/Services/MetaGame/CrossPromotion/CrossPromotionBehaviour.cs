using AlreNor.Services.MetaGame.HubApps;
using AlreNor.Tools.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace AlreNor.Services.MetaGame.CrossPromotion
{
    // Features the first of the other apps; loading until it is shown or the request failed.
    public class CrossPromotionBehaviour : MonoBehaviour
    {
        [SerializeField] private Text _title;

        public bool IsLoading { get; private set; } = true;

        private void Start()
        {
            GlobalAppManager.GetOtherApps().ThenInMainThread(apps =>
            {
                if (apps.Count > 0)
                    _title.text = apps[0].Name;
                IsLoading = false;
            }).Catch(e =>
            {
                Debug.LogException(e);
                IsLoading = false;
            });
        }
    }
}
