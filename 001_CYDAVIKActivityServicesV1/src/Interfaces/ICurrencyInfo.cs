/*
 * Read-only currency reward entry with type, label and integer value.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface ICurrencyInfo
	{
		string Type { get; }
		string Label { get; }
		int Value { get; }
	}
}
