/*
 * Holds the same four reward arrays as HonorLevelUpReward (currencies, items, experience, unlocks)
 * plus an integer level.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class RewardDetail : IRewardDetail
    {
        public ICurrencyInfo[] Currencies { get; set; }
        public IItemInfo[] Items { get; set; }
        public IExperienceInfo[] Experience { get; set; }
        public IUnlockInfo[] UnlockInfo { get; set; }
        public int Level { get; set; }
    }
}
