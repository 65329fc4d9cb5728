#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Validate account password request
    /// </summary>
    public interface IAccountValidatePasswordRequest
    {
        /// <summary>
        /// Password to validate
        /// </summary>
        string Password { get; set; }
    }
}
