#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Account registration response
    /// </summary>
    public interface IAccountRegistrationResponse
    {
        /// <summary>
        /// Unique user identifier
        /// </summary>
        string UserUuid { get; set; }

        /// <summary>
        /// User session token
        /// </summary>
        string Token { get; set; }

        /// <summary>
        /// User account type
        /// </summary>
        string UserAccountType { get; set; }
    }
}
