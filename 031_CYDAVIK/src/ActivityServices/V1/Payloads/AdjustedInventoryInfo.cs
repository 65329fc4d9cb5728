/*
 * Plain data holder for one inventory entry: equippable type, category and subcategory, item name,
 * an integer count and an integer custom order value.
 */
using CYDAVIK.ActivityServices.V1.Interfaces;

namespace CYDAVIK.ActivityServices.V1.Payloads
{
    public class AdjustedInventoryInfo : IAdjustedInventoryInfo
    {
        public string UserInventoryEquippableType { get; set; }
        public string UserInventoryEquippableCategory { get; set; }
        public string UserInventoryEquippableSubcategory { get; set; }
        public string UserInventoryItemName { get; set; }
        public int UserInventoryCount { get; set; }
        public int UserInventoryCustomOrder { get; set; }
    }
}
