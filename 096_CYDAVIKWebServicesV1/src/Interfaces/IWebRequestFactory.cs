/*
 * Makes a request for a URI; its method defaults to GET.
 */
using System;
using CYDAVIK.WebServices.V1.Core;

namespace CYDAVIK.WebServices.V1.Interfaces
{
	public interface IWebRequestFactory
	{
		IWebRequest Create(Uri uri, HttpMethod httpMethod = HttpMethod.GET);
	}
}
