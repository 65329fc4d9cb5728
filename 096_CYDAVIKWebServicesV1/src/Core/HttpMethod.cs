namespace CYDAVIK.WebServices.V1.Core
{
	/// <summary>
	/// Declared beside WebRequest (V1.Core), the namespace every caller imports. Callers write the
	/// verbs either way ("POST" or "Post"): the mixed-case names are the same values, and
	/// WebService upper-cases the name it sends.
	/// </summary>
	public enum HttpMethod
	{
		GET,
		POST,
		Get = GET,
		Post = POST,
		Head
	}
}
