using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.WebServices.V1.Interfaces
{
	/// <summary>
	/// Sends a request; the promise resolves with the response (HTTP errors included) and fails on
	/// transport errors and timeouts.
	/// </summary>
	public interface IWebService
	{
		IPromise<IWebResponse> Request(IWebRequest webRequest);
	}
}
