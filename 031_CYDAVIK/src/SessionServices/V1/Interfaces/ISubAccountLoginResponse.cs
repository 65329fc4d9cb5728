
#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Login response from sub account login request 
    /// </summary>
    public interface ISubAccountLoginResponse
    {
        /// <summary>
        /// User's session token
        /// </summary>
        string Token { get; set; }

        /// <summary>
        /// User's account type
        /// </summary>
        string UserAccountType { get; set; }
    }
}
