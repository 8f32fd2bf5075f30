/*
 * Reports when a GDPR consent popup is shown and which consent the user then gave, each with
 * whether the popup is custom and where it appeared.
 */
using System.Collections.Generic;

namespace AlreNor.Services.ExternalServices.Analytics
{
    public static class GDPREvents
    {
        public enum CONSENT_TYPE
        {
            ACCEPTED,
            DENIED,
            UNKNOWN,
        }

        public static void GDPRPopupShow(bool isCustom, string location)
        {
            AnalyticsCenter.SendEvent("GDPR popup show", new Dictionary<string, object>()
            {
                {"custom", isCustom},
                {"location", location},
            });
        }

        public static void GDPRStatusChanged(CONSENT_TYPE type, bool isCustom, string location)
        {
            // Consent is sent as the enum name, such as "DENIED", not as its number.
            AnalyticsCenter.SendEvent("GDPR popup consent", new Dictionary<string, object>()
            {
                {"consent", type.ToString()},
                {"custom", isCustom},
                {"location", location},
            });
        }
    }
}
