using System.Collections.Generic;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// List of sub account's enumerated
    /// </summary>
    public interface ISubAccountEnumeratePayload
    {
        /// <summary>
        /// Dictionary with key as user's uuid and value as <see cref="ISubAccountInfo"/>
        /// </summary>
        Dictionary<string, ISubAccountInfo> Subaccounts { get; set; }

        /// <summary>
        /// Maximum number of sub accounts a user can have
        /// </summary>
        int? SubaccountLimit { get; set; }
    }
}
