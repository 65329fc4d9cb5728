using System;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Events;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Manage user sub accounts
    /// </summary>
    public interface ISubAccountService
    {
        /// <summary>
        /// Unique user identifier of user
        /// </summary>
        string SubAccountId { get; }

        /// <summary>
        /// Event raised when sub account states are changed
        /// </summary>
        event SubAccountStateChangedHandler StateChanged;

        /// <summary>
        /// Create a new sub account
        /// </summary>
        /// <param name="request">Sub account request</param>
        /// <returns>State of request (Complete or failed)</returns>
        IPromise<ISubAccountCreateResponse?> CreateSubAccount(ISubAccountCreateRequest request);

        /// <summary>
        /// Delete a sub account
        /// </summary>
        /// <param name="request">Sub account request</param>
        /// <returns>State of request (Complete or failed)</returns>
        IPromise DeleteSubAccount(ISubAccountDeleteRequest request);

        /// <summary>
        /// Start a subaccount session
        /// </summary>
        /// <param name="request">Sub account request</param>
        /// <returns>State of request (Complete or failed)</returns>
        IPromise<ISubAccountLoginResponse?> LoginSubAccount(ISubAccountLoginRequest request);

        /// <summary>
        /// Gets the profile of the subaccount
        /// </summary>
        /// <returns>State of request (Complete or failed)</returns>
        IPromise<ISubAccountProfileResponse?> GetProfile();

        /// <summary>
        /// Logout a sub account user 
        /// </summary>
        /// <returns>State of request (Complete or failed)</returns>
        [Obsolete("Logout() is obsolete. Use Logout(ISubAccountLogoutRequest request)")]
        IPromise<ISubAccountLogoutResponse?> Logout();

        /// <summary>
        /// Logout a sub account user using request
        /// </summary>
        /// <param name="request">Request for sub account logout</param>
        /// <returns>State of request (Complete or failed)</returns>
        IPromise<ISubAccountLogoutResponse?> Logout(ISubAccountLogoutRequest request);

        /// <summary>
        /// Get all the sub accounts associated with a user account
        /// </summary>
        /// <returns><see cref="ISubAccountEnumeratePayload"/></returns>
        IPromise<ISubAccountEnumeratePayload?> EnumerateSubAccounts();
    }
}
