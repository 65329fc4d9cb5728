using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable could not be loaded by the GameHierarchyPrefabFactory by key
    /// </summary>
    internal class GameHierarchyFactoryNullPrefabException : Exception
    {
        #region Members

        private const string _message = "GameHierarchyPrefabFactory: Failed to Load Addressable: {0}";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// The key is formatted into the message so the failing asset can be identified.
        /// </summary>
        public GameHierarchyFactoryNullPrefabException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
