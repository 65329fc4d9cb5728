/*
 * Plain data holder for a reward entry: a type string, an amount and a value.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class RewardInfo : IRewardInfo
    {
        public string Type { get; set; }
        public int Amount { get; set; }
        public int Value { get; set; }
    }
}
