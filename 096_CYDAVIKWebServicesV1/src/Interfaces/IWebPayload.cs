namespace CYDAVIK.WebServices.V1.Interfaces
{
	/// <summary>
	/// Marks a type that a web response body can be read into (IWebResponse.As).
	/// </summary>
	public interface IWebPayload
	{
	}
}
