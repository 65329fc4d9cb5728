namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Executes middleware on all requests being sent to <see cref="IApiService"/>
    /// </summary>
    public interface IApiRequestMiddleware
    {
        /// <summary>
        /// Runs on each request before it is sent.
        /// </summary>
        void Execute(IApiRequest request);
    }
}
