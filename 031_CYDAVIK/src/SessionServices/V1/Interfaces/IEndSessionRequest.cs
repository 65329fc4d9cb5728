#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Request to end user session
    /// </summary>
    public interface IEndSessionRequest
    {
        /// <summary>
        /// Reason user session was ended
        /// </summary>
        string Reason { get; set; }

    }
}
