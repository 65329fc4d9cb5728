#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Delete a sub account request
    /// </summary>
    public interface ISubAccountDeleteRequest
    {
        /// <summary>
        /// User's unique identifier of sub account to be deleted. 
        /// </summary>
        string Id { get; set; }
    }
}
