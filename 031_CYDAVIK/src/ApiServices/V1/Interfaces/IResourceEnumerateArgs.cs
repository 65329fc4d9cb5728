namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Contains parameters that can be passed to <see cref="IApiService.ResourceEnumerate{T}(string, IResourceEnumerateArgs)"/>
    /// </summary>
    public interface IResourceEnumerateArgs
    {
        /// <summary>
        /// Typically 'iOS' or 'webOS'
        /// </summary>
        string Platform { get; set; }

        /// <summary>
        /// Typically 'prod' or 'qa'
        /// </summary>
        string Environment { get; set; }
    }
}
