using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when the key used to load the RoundControllerFactory is null or whitespace
    /// </summary>
    internal class RoundControllerFactoryNullOrWhitespaceAddressableKeyException : Exception
    {
        #region Members

        private const string _message = "RoundControllerFactory: Addressable Key is Null or Whitespace";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised by the round controller factory before any load is attempted.
        /// </summary>
        public RoundControllerFactoryNullOrWhitespaceAddressableKeyException() : base(_message) { }

        #endregion //Constructor
    }
}
