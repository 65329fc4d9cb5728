using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when the key used to load a widget in the WidgetService is null or whitespace
    /// </summary>
    internal class WidgetServiceNullOrWhitespaceAddressableKeyException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Addressable Key is Null or Whitespace";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised for a null or empty key; whitespace-only keys are not rejected by the widget
        /// service.
        /// </summary>
        public WidgetServiceNullOrWhitespaceAddressableKeyException() : base(_message) { }

        #endregion //Constructor
    }
}
