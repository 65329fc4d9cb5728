/*
 * Plain data holder of five integer counts, one each for tops, bottoms, shoes, back and general
 * emotes.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ItemTypeBalanceInfo : IItemTypeBalanceInfo
    {
        public int Tops { get; set; }
        public int Bottoms { get; set; }
        public int Shoes { get; set; }
        public int Back { get; set; }
        public int GeneralEmotes { get; set; }
    }
}
