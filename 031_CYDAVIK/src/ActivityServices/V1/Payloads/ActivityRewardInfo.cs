/*
 * Holds what an activity awarded the player: experience, level and honor-level changes, the
 * experience thresholds around the current level, reward details, bank balance and inventory
 * changes. It is a plain property bag, and ActivityEndResponse inherits it.
 */
using System;
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ActivityRewardInfo : IActivityRewardInfo
    {
        public long ExperiencePoints { get; set; }
        public bool LevelUp { get; set; }
        public bool HonorLevelUp { get; set; }
        public int PlayerLevel { get; set; }
        /// <summary>
        /// Read together with PlayerLevel, this shows how many levels were gained; for example, 4
        /// to 6 means two levels.
        /// </summary>
        public int PreviousPlayerLevel { get; set; }
        public IExperienceAwardedInfo ExperienceAwarded { get; set; }
        /// <summary>
        /// These two thresholds bound the current level, so progress within it is ExperiencePoints
        /// measured between them.
        /// </summary>
        public long CurrentLevelExperienceThreshold { get; set; }
        public long NextLevelExperienceThreshold { get; set; }
        [Obsolete("This field is being replaced by the RewardDetails field.")]
        public IRewardInfo[] Rewards { get; set; }
        public IRewardDetail RewardDetails { get; set; }
        public IRewardDetail[] LevelUpRewards { get; set; }
        public IHonorLevelUpReward[] HonorLevelUpReward { get; set; }
        public long BankAccountBalance { get; set; }
        public IAdjustedInventoryInfo[] AdjustedInventory { get; set; }
        public IItemTypeBalanceInfo ItemTypeBalance { get; set; }
    }
}
