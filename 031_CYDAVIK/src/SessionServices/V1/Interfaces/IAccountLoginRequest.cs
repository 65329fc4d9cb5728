#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Login with username and password to start session
    /// </summary>
    public interface IAccountLoginRequest
    {
        /// <summary>
        /// User name
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Target platform of the device
        /// </summary>
        string Platform { get; set; }
    }
}
