using System;

namespace CYDAVIK.Reading.TokensService.Exceptions
{
    /// <summary>
    /// This exception can occur during the instantion of a Token if the underlying system is unable to locate the assigned addressable by key.
    /// </summary>
    public class TokenServiceInvalidTokenSizeAddressableKeyException : Exception
    {
        #region Exception Message

        /// <summary>
        /// {0} receives the addressable key that failed to load. The colour tags are rich text for
        /// the Unity console.
        /// </summary>
        private const string _message = "Failed to load addressable <color=lime>{0}</color>";

        #endregion

        #region Public Constructors

        public TokenServiceInvalidTokenSizeAddressableKeyException(string addressableName) :
            base(string.Format(_message, addressableName))
        {
        }

        #endregion
    }
}
