/*
 * Holds the server's reply to an activity end as both an IActivityEndResponse and an
 * IActivityRewardInfo. Only the adaptive scoring results and the forced-play activity map are
 * bound from JSON. The interface members are implemented explicitly and stay at their default
 * values unless they are set through an interface reference.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;
using CYDAVIK.DescriptiveDataServices.V1.Payloads;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.Activities.Payloads
{
    public class ReadingActivityEndResponse : IActivityEndResponse, IActivityRewardInfo
    {
        /// <summary>
        /// The reward members are implemented explicitly, so they are reached only by casting to
        /// IActivityRewardInfo, and as non-public members they are skipped by Newtonsoft.
        /// </summary>
        long IActivityRewardInfo.ExperiencePoints { get; set; }
        bool IActivityRewardInfo.LevelUp { get; set; }
        bool IActivityRewardInfo.HonorLevelUp { get; set; }
        int IActivityRewardInfo.PlayerLevel { get; set; }
        int IActivityRewardInfo.PreviousPlayerLevel { get; set; }
        IExperienceAwardedInfo IActivityRewardInfo.ExperienceAwarded { get; set; }
        long IActivityRewardInfo.CurrentLevelExperienceThreshold { get; set; }
        long IActivityRewardInfo.NextLevelExperienceThreshold { get; set; }
        IRewardInfo[] IActivityRewardInfo.Rewards { get; set; }
        IRewardDetail IActivityRewardInfo.RewardDetails { get; set; }
        IRewardDetail[] IActivityRewardInfo.LevelUpRewards { get; set; }
        IHonorLevelUpReward[] IActivityRewardInfo.HonorLevelUpReward { get; set; }
        long IActivityRewardInfo.BankAccountBalance { get; set; }
        IAdjustedInventoryInfo[] IActivityRewardInfo.AdjustedInventory { get; set; }
        IItemTypeBalanceInfo IActivityRewardInfo.ItemTypeBalance { get; set; }
        /// <summary>
        /// Stays null until assigned through the interface.
        /// </summary>
        bool? IActivityEndResponse.Completed { get; set; }

        /// <summary>
        /// The interface exposes this read-only, always-empty array, and this class never replaces
        /// it.
        /// </summary>
        private readonly string[] _relatedActivities = new string[0];
        string[] IActivityEndResponse.RelatedActivities => _relatedActivities;

        [JsonProperty("adaptive_scoring")]
        public AdaptiveScoringResultsPayload AdaptiveScoringResults { get; private set; }

        /// <summary>
        /// Keyed map of activities read from "forced_play", each deserialized as an
        /// ActivityDataPayload.
        /// </summary>
        [JsonProperty("forced_play")]
        public Dictionary<string, ActivityDataPayload> ForcedPlayActivityInfo { get; private set; }

        /// <summary>
        /// Created empty for each instance. The interface returns this same dictionary, so callers
        /// fill it in place.
        /// </summary>
        private readonly Dictionary<string, IUserActivityInfo> _userActivityInfo
            = new Dictionary<string, IUserActivityInfo>();
        Dictionary<string, IUserActivityInfo> IActivityEndResponse.UserActivityInfo => _userActivityInfo;
    }
}
