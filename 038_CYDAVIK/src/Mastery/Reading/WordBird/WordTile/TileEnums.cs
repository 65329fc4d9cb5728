/*
 * Defines the animator flags and triggers tiles accept, the tile sizes, and a callback invoked
 * with the picked-up tile.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.WordTile
{
	internal enum TileBool
	{
		Celebrate,
		IsLooking,
		Drag,
		RunRight,
		RunLeft,
		IsLarge
	}

	internal delegate void TilePickedUp(IWordBirdTile tile);

	/// <summary>
	/// Public, unlike the other enums here, with Bonus as a size of its own alongside the three
	/// steps.
	/// </summary>
	public enum TileSize
	{
		Small,
		Medium,
		Large,
		Bonus
	}

	/// <summary>
	/// Values for SetTrigger, where numbered families such as DropIn1 to DropIn7 and HopAway1 to
	/// HopAway4 name variants of one move.
	/// </summary>
	internal enum TileTrigger
	{
		Idle,
		ToCuckoo,
		Position1,
		Position2,
		Position3,
		Position4,
		Celebrate,
		Blink,
		Word,
		Phonemes,
		Disappointed,
		Stairs,
		Reset,
		DropIn,
		HopHatchL,
		HopHatchM,
		HopHatchR,
		HopAway1,
		HopAway2,
		HopAway3,
		HopAway4,
		DropIn1,
		DropIn2,
		DropIn3,
		DropIn4,
		DropIn5,
		DropIn6,
		DropIn7,
		ToCuckooBonus,
		HopOutDoor,
		UnusedPos1,
		UnusedPos2,
		UnusedPos3,
		UnusedPos4,
		Flip,
		HopOutDoorL,
		HopOutDoorM,
		HopOutDoorR,
		IdleBreak,
		WAMoveLeft,
		WAMoveMid,
		WAMoveRight,
		LargeWA,
		Tap1,
		Tap2,
		HopOutBonus,
		JumpToCuckoo,
		BirdReact1,
		BirdReact2,
		BirdReact3,
		BirdReact4,
		TreeIdle1,
		TreeIdle2,
		TreeIdle3,
		TreeIdle4,
		TreeIdle5,
		TreeIdle6,
		CuckooFlip,
		CuckooReturn,
		FlipReturn
	}
}
