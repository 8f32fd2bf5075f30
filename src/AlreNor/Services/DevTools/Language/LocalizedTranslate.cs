using System.Globalization;

namespace AlreNor.Services.DevTools.Language
{
    public static class LocalizedTranslate
    {
        public static string Language { get; private set; }

        // Keeps the device language (two letters) the first time.
        public static void Init()
        {
            if (Language == null)
                Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        }
    }
}
