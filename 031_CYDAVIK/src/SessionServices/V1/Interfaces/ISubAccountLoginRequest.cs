#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Request for subaccount login
    /// </summary>
    public interface ISubAccountLoginRequest
    {
        /// <summary>
        /// User's unique identifier
        /// </summary>
        string UserUuid { get; set; }

        /// <summary>
        /// Password
        /// </summary>
        string Password { get; set; }
    }
}
