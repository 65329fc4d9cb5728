using System;

namespace CYDAVIK.TemplatesGameLogic.Exceptions
{
    /// <summary>
    /// Exception for when an addressable does not have a round controller monobehavior attached
    /// </summary>
    internal class RoundControllerFactoryMissingRoundControllerException : Exception
    {
        #region Members

        private const string _message = "RoundControllerFactory: Addressable: {0} is missing a round controller monobehavior. Make sure you attach a version of the script to your prefab";

        #endregion //Members

        #region Constructor

        /// <summary>
        /// Raised both when the loaded prefab and when the created instance lack the component.
        /// </summary>
        public RoundControllerFactoryMissingRoundControllerException(string addressableKey) : base(string.Format(_message, addressableKey)) { }

        #endregion //Constructor
    }
}
