using UnityEngine;

namespace CYDAVIK.TemplatesGameLogic.API.Utilities
{
    /// <summary>
    /// Helpers for turning colour strings from JSON into Unity colours.
    /// </summary>
    public static class ColorExtensions
    {
        /*
         *  takes a string like (46,204,113,255) and returns the corresponding unity color struct. used for json parsing in most cases.
         */
        public static Color RGBAToColor(this Color color, string rgbaString)
        {
            if (string.IsNullOrEmpty(rgbaString))
            {
                // Null or empty input gives an all-zero colour rather than throwing.
                return new Color();
            }

            rgbaString = rgbaString.ToLower();

            // Trimming removes the letters and brackets only at the ends; spaces or other text
            // make int.Parse throw.
            rgbaString = rgbaString.Trim(new char[] { 'r', 'g', 'b', 'a', '(', ')' });

            string[] components = rgbaString.Split(',');

            // Alpha is divided by 255 like the other parts, so "(46,204,113,255)" gives r 0.18, g 0.8, b 0.443 and
            // alpha 1; fewer than four parts throws.
            return new Color(int.Parse(components[0]) / 255f, int.Parse(components[1]) / 255f, int.Parse(components[2]) / 255f, int.Parse(components[3]) / 255f);
        }
    }
} //namespace CYDAVIK.TemplatesGameLogic.API.Utilities
