/*
 * Read-only item reward entry with name, label and integer value.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IItemInfo
	{
		string Name { get; }
		string Label { get; }
		int Value { get; }
	}
}
