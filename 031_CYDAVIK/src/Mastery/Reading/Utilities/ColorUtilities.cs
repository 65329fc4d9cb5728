/*
 * Color helpers: parsing an HTML color string, and copying a color with one channel replaced.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Utilities
{
    public static class ColorUtilities
    {
        /// <summary>
        /// The success flag from parsing is discarded, so the returned color is whatever the parser
        /// wrote out, whether or not parsing succeeded.
        /// </summary>
        public static Color GetColorFromHexCode(string htmlString)
        {
            ColorUtility.TryParseHtmlString(htmlString, out var parsedColor);
            return parsedColor;
        }

        /// <summary>
        /// Color is a struct, so the source is unchanged and a new value is returned.
        /// </summary>
        public static Color WithRed(this Color source, float value)
        {
            return new Color(value, source.g, source.b, source.a);
        }

        public static Color WithGreen(this Color source, float value)
        {
            return new Color(source.r, value, source.b, source.a);
        }

        public static Color WithBlue(this Color source, float value)
        {
            return new Color(source.r, source.g, value, source.a);
        }

        public static Color WithAlpha(this Color source, float value)
        {
            return new Color(source.r, source.g, source.b, value);
        }
    }
}
