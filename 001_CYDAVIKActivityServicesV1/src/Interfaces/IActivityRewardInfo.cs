/*
 * Reward and progression data returned after an activity: experience gained, level and honor-level
 * changes, level experience thresholds, reward details, bank balance and inventory adjustments.
 */
using CYDAVIK.DescriptiveDataServices.V1.Payloads;

namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IActivityRewardInfo
	{
		/// <summary>
		/// Held as a long, while ExperienceAwarded splits amounts into int fields for normal and
		/// honor experience.
		/// </summary>
		long ExperiencePoints { get; set; }
		bool LevelUp { get; set; }
		bool HonorLevelUp { get; set; }
		int PlayerLevel { get; set; }
		int PreviousPlayerLevel { get; set; }
		IExperienceAwardedInfo ExperienceAwarded { get; set; }
		long CurrentLevelExperienceThreshold { get; set; }
		long NextLevelExperienceThreshold { get; set; }
		[System.Obsolete("This field is being replaced by the RewardDetails field.")]
		IRewardInfo[] Rewards { get; set; }
		IRewardDetail RewardDetails { get; set; }
		IRewardDetail[] LevelUpRewards { get; set; }
		IHonorLevelUpReward[] HonorLevelUpReward { get; set; }
		long BankAccountBalance { get; set; }
		IAdjustedInventoryInfo[] AdjustedInventory { get; set; }
		IItemTypeBalanceInfo ItemTypeBalance { get; set; }
	}
}
