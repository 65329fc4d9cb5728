using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an layout type not registered on the service is requested.
    /// </summary>
    internal class WidgetServiceLayoutTypeNotFoundException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Layout Type: {0} not found";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised when no widget was registered under this layout type.
        /// </summary>
        public WidgetServiceLayoutTypeNotFoundException(string layoutType) : base(string.Format(_message, layoutType)) { }

        #endregion //Constructor
    }
}
