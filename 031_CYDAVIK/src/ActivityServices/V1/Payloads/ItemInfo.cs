/*
 * Plain data holder for an item entry: name, label and integer value.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class ItemInfo : IItemInfo
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public int Value { get; set; }
    }
}
