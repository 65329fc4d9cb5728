using System;
using CYDAVIK.Reading.TokensService.Data;

namespace CYDAVIK.Reading.TokensService.Exceptions
{
    /// <summary>
    /// This exception occurs when retrieving a material  inside the the TokenColorMaterialsScriptableObject collection.
    /// Occurs when the Material is null on a key pair inside the collection.
    /// </summary>
    public class TokenServiceNullMaterialException : Exception
    {
        #region Exception Message

        /// <summary>
        /// {0} receives the colour's enum name.
        /// </summary>
        private const string _message = "Material was null on serializable object for color: <color=lime>{0}</color>";

        #endregion

        #region Public Constructors

        public TokenServiceNullMaterialException(TokenMaterialColor color) : base(string.Format(_message, color))
        {
        }

        #endregion
    }
}
