#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Information about the account
    /// </summary>
    public interface IAccountInfo
    {
        /// <summary>
        /// Unique user identifier
        /// </summary>
        string UserUuid { get; set; }

        /// <summary>
        /// Role associated with user account
        /// </summary>
        string UserAccountType { get; set; }
    }
}
