using CYDAVIK.WebServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Executed middleware on all responses returned by <see cref="IApiService"/>
    /// </summary>
    public interface IApiResponseMiddleware
    {
        /// <summary>
        /// Runs on each raw web response.
        /// </summary>
        void Execute(IWebResponse webResponse);
    }
}
