#nullable enable
namespace CYDAVIK.SessionServices.V1.Interfaces
{
    /// <summary>
    /// Cache of tokens returned from the server on logins, and included in every API call thereafter
    /// </summary>
    public interface ITokenCache
    {
        /// <summary>
        /// Store a token
        /// </summary>
        /// <param name="token">Token to store</param>
        void Store(IToken token);

        /// <summary>
        /// Get user token value
        /// </summary>
        /// <returns>Token</returns>
        IToken Get();

        /// <summary>
        /// Remove a stored token value
        /// </summary>
        void Remove();

        /// <summary>
        /// Validates if token value is an authentication token
        /// </summary>
        /// <param name="isAuthenticationToken">True if token is an authentication token</param>
        void SetIsAuthenticationToken(bool isAuthenticationToken);

        /// <summary>
        /// Checks if user has a token
        /// </summary>
        /// <returns>True if user has a token</returns>
        bool HasToken();

        /// <summary>
        /// Check if user has an authentication token
        /// </summary>
        /// <returns>True if user has an authentication token</returns>
        bool HasAuthenticatedToken();
    }
}
