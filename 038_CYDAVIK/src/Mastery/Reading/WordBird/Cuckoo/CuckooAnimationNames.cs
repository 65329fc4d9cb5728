/*
 * Enumerates the names that cuckoo controller and view methods accept for animator triggers,
 * flags, values and state tags.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
	public enum CuckooAnimationNames
	{
		ResetTrigger,
		SpringOutTrigger,
		FlipTileTrigger,
		FlipTileResetTrigger,
		ReturnToHouseTrigger,
		CloseUpTrigger,
		DropInTileTrigger,
		DropTileTag,
		TileAttachTag,
		OpenTrigger,
		SpringOutFinishTrigger,
		DropTileTrigger,
		DropTileFormat,
		BonusTileOut
	}
}
