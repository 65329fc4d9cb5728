#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Register for a new account
    /// </summary>
    public interface IAccountRegistrationRequest
    {
        /// <summary>
        /// Requested user name
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Password 
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// User email address
        /// </summary>
        string EmailAddress { get; set; }

        /// <summary>
        /// Target platform of the device
        /// </summary>
        string Platform { get; set; }
    }
}
