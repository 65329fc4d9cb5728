namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Contains parameters that can be passed to <see cref="IApiService.ResourceCoalesce{T}(string, IResourceCoalesceArgs)"/>
    /// </summary>
    public interface IResourceCoalesceArgs
    {
        /// <summary>
        /// Platform value sent with the coalesce request.
        /// </summary>
        string Platform { get; set; }
        string Environment { get; set; }
    }
}
