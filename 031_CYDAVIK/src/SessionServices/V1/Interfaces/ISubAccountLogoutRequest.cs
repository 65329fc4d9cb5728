#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Sub account logout request
    /// </summary>
    public interface ISubAccountLogoutRequest
    {
        /// <summary>
        /// Reason sub account was logged out
        /// </summary>
        string Reason { get; set; }
    }
}
