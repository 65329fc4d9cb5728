using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable does not have an activity controller component attached
    /// </summary>
    internal class ActivityTemplateFactoryMissingActivityControllerException : Exception
    {
        #region Members

        private const string _message = "ActivityTemplateFactory: Addressable: {0} is missing an activity controller monobehavior. Make sure you attach a version of the script to your prefab";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// The key names the prefab that lacks the activity controller component.
        /// </summary>
        public ActivityTemplateFactoryMissingActivityControllerException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
