#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Request to resume user session
    /// </summary>
    public interface IResumeSessionRequest
    {
        /// <summary>
        /// Type of resumeption (e.g. full_start)
        /// </summary>
        string ResumeType { get; set; }
    }
}
