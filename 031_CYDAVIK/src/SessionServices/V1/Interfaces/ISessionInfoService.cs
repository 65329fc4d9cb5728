#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Client device information
    /// </summary>
    public interface ISessionInfoService
    {
        /// <summary>
        /// Device ID generated for session
        /// </summary>
        string AppSessionId { get; set; }
    }
}
