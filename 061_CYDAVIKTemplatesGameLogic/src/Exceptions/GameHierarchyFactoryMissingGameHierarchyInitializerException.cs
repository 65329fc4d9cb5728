using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable does not have an initializer component attached
    /// </summary>
    internal class GameHierarchyFactoryMissingGameHierarchyInitializerException : Exception
    {
        #region Members

        private const string _message = "GameHierarchyPrefabFactory: Addressable: {0} is missing an game initializer monobehavior. Make sure you attach a version of the script to your prefab";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// The key names the prefab that lacks the initializer component.
        /// </summary>
        public GameHierarchyFactoryMissingGameHierarchyInitializerException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
