/*
 * Read-only integer balances for tops, bottoms, shoes, back and general emotes.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IItemTypeBalanceInfo
	{
		int Tops { get; }
		int Bottoms { get; }
		int Shoes { get; }
		int Back { get; }
		int GeneralEmotes { get; }
	}
}
