namespace CYDAVIK.ApiServices.V1.Interfaces
{
    /// <summary>
    /// Config values that the API service reads when it enumerates or coalesces resources.
    /// </summary>
    public interface IApiServiceConfigProvider
    {
        /// <summary>
        /// Default profile key to use when resource enumerating
        /// </summary>
        string DefaultProfileKey { get; set; }

        /// <summary>
        /// Path to use when resource enumerating (eg. resource://enumerate)
        /// </summary>
        string ResourceEnumerate { get; set; }

        /// <summary>
        /// Path to use when resource coalescing (eg. api/v1/resources/coalesce)
        /// </summary>
        string ResourceCoalesce { get; set; }
    }
}
