/*
 * Settable reward entry with a type, an amount and a value.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IRewardInfo
	{
		string Type { get; set; }
		int Amount { get; set; }
		int Value { get; set; }
	}
}
