/*
 * Adds a typed Payload to the base ApiResponse; ApiService reads it together with the inherited
 * Success flag.
 */
using CYDAVIK.ApiServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;

namespace CYDAVIK.ApiServices.V1.Core
{
    public class ApiResponse<T> : ApiResponse, IApiResponse<T>
    {
        public T Payload { get; set; }
    }
}
