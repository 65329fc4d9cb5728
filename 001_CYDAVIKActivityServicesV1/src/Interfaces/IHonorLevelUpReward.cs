/*
 * Settable honor level-up reward made of arrays of currencies, items, experience and unlocks.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IHonorLevelUpReward
	{
		ICurrencyInfo[] Currencies { get; set; }
		IItemInfo[] Items { get; set; }
		IExperienceInfo[] Experience { get; set; }
		IUnlockInfo[] UnlockInfo { get; set; }
	}
}
