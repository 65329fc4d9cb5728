using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when the key used to load the GameHierarchyPrefabFactory is null or whitespace
    /// </summary>
    internal class GameHierarchyFactoryNullOrWhitespaceAddressableKeyException : Exception
    {
        #region Members

        private const string _message = "GameHierarchyPrefabFactory: Addressable Key is Null or Whitespace";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Thrown when the key is null, empty or only whitespace.
        /// </summary>
        public GameHierarchyFactoryNullOrWhitespaceAddressableKeyException() : base(_message) { }

        #endregion //Constructor
    }
}
