/*
 * Error body returned by the API: a numeric code and a message, nested under Error.
 */
namespace CYDAVIK.ApiServices.V1.Payloads
{
    public class ApiErrorPayload
    {
        public ApiError Error { get; set; }
    }

    public class ApiError
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
