using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when the key used to load the ActivityTemplateFactory is null or whitespace
    /// </summary>
    internal class ActivityTemplateFactoryNullOrWhitespaceAddressableKeyException : Exception
    {
        #region Members

        private const string _message = "ActivityTemplateFactory: Addressable Key is Null or Whitespace";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Thrown when the key is null, empty or only whitespace.
        /// </summary>
        public ActivityTemplateFactoryNullOrWhitespaceAddressableKeyException() : base(_message) { }

        #endregion //Constructor
    }
}
