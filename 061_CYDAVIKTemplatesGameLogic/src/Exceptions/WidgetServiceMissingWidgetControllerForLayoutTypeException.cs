using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an Layout Type does not have a widget controller component attached
    /// </summary>
    internal class WidgetServiceMissingWidgetControllerForLayoutTypeException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Layout Type: {0} is missing a widget or workspace controller monobehavior. Make sure you attach a version of the script to your prefab";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised for a layout-typed widget whose instance lacks a widget controller.
        /// </summary>
        public WidgetServiceMissingWidgetControllerForLayoutTypeException(string layoutType) : base(string.Format(_message, layoutType)) { }

        #endregion //Constructor
    }
}
