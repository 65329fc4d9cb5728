using System;
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SessionServices.V1.Events;

#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Manage account sessions
    /// </summary>
    public interface ISessionService
    {
        /// <summary>
        /// Account state changed event
        /// </summary>
        event AccountStateChangedHandler StateChanged;

        /// <summary>
        /// User unique identifier
        /// </summary>
        string? UserUuid { get; }

        /// <summary>
        /// Displays logs for debugging when true
        /// </summary>
        bool ShouldLog { get; set; }

        /// <summary>
        /// Service used to log messages
        /// </summary>
        LogHandler? Logger { get; set; }

        /// <summary>
        /// Start a new session
        /// </summary>
        /// <returns><see cref="IAccountLoginResponse"/></returns>
        IPromise<IAccountLoginResponse?> StartSession(IAccountLoginRequest request);

        /// <summary>
        /// Continue a user session
        /// </summary>
        IPromise ContinueSession();

        /// <summary>
        /// End a user session
        /// </summary>
        [Obsolete("EndSession() is obsolete. Use EndSession(IEndSessionRequest request)")]
        IPromise EndSession();

        /// <summary>
        /// End a user session using request parameters
        /// </summary>
        IPromise EndSession(IEndSessionRequest request);

        /// <summary>
        /// Determines whether or not the user can continue a user session
        /// </summary>
        /// <returns>true if a session can be continued</returns>
        bool CanContinueSession();

        /// <summary>
        /// Validates user password
        /// </summary>
        IPromise ValidatePassword(IAccountValidatePasswordRequest request);

        /// <summary>
        /// Sign an request
        /// </summary>
        /// <param name="apiRequest"><see cref="IApiRequest"/></param>
        void SignRequest(IApiRequest apiRequest);

        /// <summary>
        /// Resume user session
        /// </summary>
        /// <returns>Resume session response</returns>
        [Obsolete("ResumeSession() is obsolete. Use ResumeSession(IResumeSessionRequest request)")]
        IPromise<IResumeSessionResponse?> ResumeSession();

        /// <summary>
        /// Resume user session
        /// </summary>
        /// <returns>Resume session response</returns>
        IPromise<IResumeSessionResponse?> ResumeSession(IResumeSessionRequest request);
    }
}
