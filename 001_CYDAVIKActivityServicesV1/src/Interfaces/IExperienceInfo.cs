/*
 * Read-only experience reward entry with a type and integer value.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IExperienceInfo
	{
		string Type { get; }
		int Value { get; }
	}
}
