/*
 * Lists the cuckoo's animation names with explicit values 0 to 13, mixing triggers, tags and a
 * format entry, so each name keeps its number.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
    public enum CuckooAnimationNames
    {
        ResetTrigger = 0,
        SpringOutTrigger = 1,
        FlipTileTrigger = 2,
        FlipTileResetTrigger = 3,
        ReturnToHouseTrigger = 4,
        CloseUpTrigger = 5,
        DropInTileTrigger = 6,
        DropTileTag = 7,
        TileAttachTag = 8,
        OpenTrigger = 9,
        SpringOutFinishTrigger = 10,
        DropTileTrigger = 11,
        DropTileFormat = 12,
        BonusTileOut = 13,
    }
}
