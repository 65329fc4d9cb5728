/*
 * Read-only reward bundle of currencies, items, experience and unlocks, tagged with a level.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IRewardDetail
	{
		ICurrencyInfo[] Currencies { get; }
		IItemInfo[] Items { get; }
		IExperienceInfo[] Experience { get; }
		IUnlockInfo[] UnlockInfo { get; }
		int Level { get; }

	}
}
