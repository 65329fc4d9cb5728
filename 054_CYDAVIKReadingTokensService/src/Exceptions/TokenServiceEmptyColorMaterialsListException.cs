using System;

namespace CYDAVIK.Reading.TokensService.Exceptions
{
    /// <summary>
    /// This exception class stems from the TokenColorMaterialsScriptableObject collection.
    /// Occurs when there are no key pairs found on the serialized collection.
    /// </summary>
    public class TokenServiceEmptyColorMaterialsListException : Exception
    {
        #region Exception Message

        /// <summary>
        /// Thrown when the colour material asset has no pairs, so no fallback material exists.
        /// </summary>
        private const string _message = "There are no key pairs found on serialized object - TileColorMaterials";

        #endregion

        #region Public Constructors

        public TokenServiceEmptyColorMaterialsListException() : base(_message)
        {
        }

        #endregion
    }
}
