
#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Response after a new sub account request was processed
    /// </summary>
    public interface ISubAccountCreateResponse
    {
        /// <summary>
        /// User's unique identifier 
        /// </summary>
        string SubaccountUserUuid { get; set; }
    }
}
