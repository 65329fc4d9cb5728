/*
 * Read-only description of one adjusted inventory item: equippable type, category, subcategory,
 * name, count and custom order.
 */
namespace CYDAVIK.ActivityServices.V1.Interfaces
{
	public interface IAdjustedInventoryInfo
	{
		string UserInventoryEquippableType { get; }
		string UserInventoryEquippableCategory { get; }
		string UserInventoryEquippableSubcategory { get; }
		string UserInventoryItemName { get; }
		int UserInventoryCount { get; }
		int UserInventoryCustomOrder { get; }
	}
}
