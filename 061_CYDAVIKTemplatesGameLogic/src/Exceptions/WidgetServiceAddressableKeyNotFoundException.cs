using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable key not registered on the service is requested.
    /// </summary>
    internal class WidgetServiceAddressableKeyNotFoundException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Addressable: {0} not found";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised when no unlabeled widget was registered under this key.
        /// </summary>
        public WidgetServiceAddressableKeyNotFoundException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
