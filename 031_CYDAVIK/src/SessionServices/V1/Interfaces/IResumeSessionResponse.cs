#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Resume session response: the account the resumed session belongs to
    /// </summary>
    public interface IResumeSessionResponse : IAccountInfo
    {
    }
}
