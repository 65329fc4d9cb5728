#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Login response 
    /// </summary>
    public interface IAccountLoginResponse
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
