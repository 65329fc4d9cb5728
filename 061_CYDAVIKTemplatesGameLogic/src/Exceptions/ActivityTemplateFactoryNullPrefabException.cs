using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable could not be loaded by the ActivityTemplateFactory by key
    /// </summary>
    internal class ActivityTemplateFactoryNullPrefabException : Exception
    {
        #region Members

        private const string _message = "ActivityTemplateFactory: Failed to Load Addressable: {0}";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// The key is formatted into the message so the failing asset can be identified.
        /// </summary>
        public ActivityTemplateFactoryNullPrefabException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
