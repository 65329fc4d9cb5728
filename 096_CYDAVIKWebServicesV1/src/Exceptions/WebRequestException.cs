using System;

namespace CYDAVIK.WebServices.Interfaces.V1.Exceptions
{
	/// <summary>
	/// A web request that brought no usable response.
	/// </summary>
	public class WebRequestException : Exception
	{
		public WebRequestException(string message) : base(message)
		{
		}
	}
}
