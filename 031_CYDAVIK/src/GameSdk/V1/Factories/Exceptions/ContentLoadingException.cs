/*
 * Serializable exception type that passes only an optional message and inner cause to the base
 * Exception.
 */
using System;

namespace CYDAVIK.GameSdk.V1.Factories.Exceptions
{
	[Serializable]
	public class ContentLoadingException : Exception
	{
		public ContentLoadingException()
		{
		}

		public ContentLoadingException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the underlying failure reachable through InnerException.
		/// </summary>
		public ContentLoadingException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
