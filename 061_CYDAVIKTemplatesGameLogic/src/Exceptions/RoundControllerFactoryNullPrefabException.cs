using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable could not be loaded by the RoundControllerFactory by key
    /// </summary>
    internal class RoundControllerFactoryNullPrefabException : Exception
    {
        #region Members

        private const string _message = "RoundControllerFactory: Failed to Load Addressable: {0}";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised when the loader returns no prefab for this key.
        /// </summary>
        public RoundControllerFactoryNullPrefabException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
