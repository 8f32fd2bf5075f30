/*
 * Reports that a popup was shown, as one "show popup" event whose name and location parameters
 * tell which popup and where; the rating popup has a shortcut.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class PopupEvents
    {


        public static void ShowRatingPopUp(string location)
        {
            ShowPopup("rating", location);
        }

        public static void ShowPopup(string name, string location)
        {
            AnalyticsCenter.SendEvent("show popup", new Dictionary<string, object>()
            {
                {"name", name},
                {"location", location},
            });
        }
    }
}
