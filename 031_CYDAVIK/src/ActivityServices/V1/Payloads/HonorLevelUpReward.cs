/*
 * Plain data holder grouping four reward arrays: currencies, items, experience and unlocks, each
 * typed by its interface.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class HonorLevelUpReward : IHonorLevelUpReward
    {
        public ICurrencyInfo [] Currencies { get; set; }
        public IItemInfo [] Items { get; set; }
        public IExperienceInfo [] Experience { get; set; }
        public IUnlockInfo [] UnlockInfo { get; set; }
    }
}
