using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable does not have a widget controller component attached
    /// </summary>
    internal class WidgetServiceMissingWidgetControllerForAddressableException : Exception
    {
        #region Members

        private const string _message = "WidgetService: Addressable: {0} is missing a widget or workspace controller monobehavior. Make sure you attach a version of the script to your prefab";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised for an unlabeled widget whose instance lacks a widget controller.
        /// </summary>
        public WidgetServiceMissingWidgetControllerForAddressableException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
