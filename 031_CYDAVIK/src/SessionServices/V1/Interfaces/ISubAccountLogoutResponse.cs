
#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Response with details about session logout
    /// </summary>
    public interface ISubAccountLogoutResponse
    {
        /// <summary>
        /// Revoked token
        /// </summary>
        string Token { get; set; }
    }
}
