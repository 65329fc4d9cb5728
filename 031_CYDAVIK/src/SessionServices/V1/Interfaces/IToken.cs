#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Session user token
    /// </summary>
    public interface IToken
    {
        /// <summary>
        /// Token value
        /// </summary>
        string Value { get; set; }
    }
}
