using System;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Information about a sub account
    /// </summary>
    public interface ISubAccountInfo
    {
        /// <summary>
        /// Type of account assigned to sub account
        /// </summary>
        string AccountType { get; set; }

        /// <summary>
        /// Name of sub account (PlayerName)
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Unique identifier of user
        /// </summary>
        string UserUuid { get; set; }

        /// <summary>
        /// State of password (true if set)
        /// </summary>
        bool IsPasswordProtected { get; set; }
    }
}
