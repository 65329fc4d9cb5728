/*
 * Web request naming its API profile key and endpoint key, plus a list of arguments.
 */
using CYDAVIK.WebServices.V1.Interfaces;
using System.Collections.Generic;

namespace CYDAVIK.ApiServices.V1.Interfaces
{
    public interface IApiRequest : IWebRequest
    {
        string ApiProfileKey { get; set; }
        string EndpointKey { get; set; }
        List<object> Arguments { get; set; }
    }
}
