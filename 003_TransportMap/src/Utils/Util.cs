/*
 * Helpers for choosing a readable text colour over a background colour and for reducing a language
 * code to a supported one.
 */
using TransportMap.Model;
using Xamarin.Forms;


namespace TransportMap.Utils
{
    public class Util
    {
        public static Color GetCounterColor(Color c)
        {
            // Weighted brightness of the colour's 0–1 channels; pure red gives 0.299, scaled to
            // 0.314, below 0.73, so white text.
            double L = 0.299 * c.R + 0.587 * c.G + 0.144 * c.B;
            return L*1.05 > 0.73 ? Color.Black : Color.White;
        }

        public static string TryToCalculateRelevantLangCode(string langCode)
        {
            // Kazakh and Belarusian codes map to Russian; any unlisted code, including null, falls
            // through to English.
            switch (langCode)
            {
                case "ru":
                case "kk":
                case "be":
                    return "ru";
                case "uk":
                    return "uk";
                case "es":
                    return "es";
                case "fr":
                    return "fr";
                case "de":
                    return "de";
                case "zh":
                    return "zh";
                case "pl":
                    return "pl";
            }
            return "en";
        }
    }
}
