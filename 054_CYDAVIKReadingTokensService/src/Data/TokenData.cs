using UnityEngine;
using CYDAVIK.Reading.TokensService.Helpers;
namespace CYDAVIK.Reading.TokensService.Data
{
    /// <summary>
    /// Tokens can be configured with a TokenData data structure.
    /// </summary>
    public class TokenData
    {
        #region Public Constructors

        /// <summary>
        /// Allows you to pass the text that you would like the token to display.
        /// Size will be automatically determined by length of text.
        /// </summary>
        public TokenData(string text)
        {
            // The size is fixed from the length at construction. Changing Text later does not
            // resize the token, and a null text throws here.
            Text = text;
            TokenSize = TokenHelpers.GetTokenSizeBasedOnTextLength(Text.Length);
        }

        /// <summary>
        /// Use this to force one size for a whole set, for example the result of
        /// GetLargestTileSizeForSet.
        /// </summary>
        public TokenData(string text, TokenSize tokenSize)
        {
            Text = text;
            TokenSize = tokenSize;
        }
        #endregion
        
        #region Public Properties
        
        public string Text { get; set; }
        public TokenSize TokenSize { get; private set; }
        public TokenType TokenType { get; set; }
        /// <summary>
        /// Random is resolved to a real colour by the factory before Init, so a token never keeps
        /// Random.
        /// </summary>
        public TokenMaterialColor TokenMaterialColor { get; set; } = TokenMaterialColor.Random;

        /// <summary>
        /// Applied to the scale root in Init. SetScaleRoot writes back into this property.
        /// </summary>
        public Vector3 Scale { get; set; } = Vector3.one;

        #endregion
    }
}
