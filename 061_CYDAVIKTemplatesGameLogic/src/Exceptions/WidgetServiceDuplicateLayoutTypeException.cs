using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an layout type has been registered more than once
    /// </summary>
    internal class WidgetServiceDuplicateLayoutTypeException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Duplicated widget LayoutType: {0}";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Each layout type may be registered only once per initialization.
        /// </summary>
        public WidgetServiceDuplicateLayoutTypeException(string layoutType) : base(string.Format(_message, layoutType)) { }

        #endregion //Constructor
    }
}
