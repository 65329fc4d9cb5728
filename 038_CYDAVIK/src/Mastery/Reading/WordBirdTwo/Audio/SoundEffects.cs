/*
 * Keys for sound effects covering the button, clock, tiles, scoreboard, egg, bells, background
 * music and pendulum ticks. Several clock and bell sounds come in Alt variants.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	internal enum SoundEffects
	{
		SubmitButtonPress,
		Poof,
		Dong,
		DoorOpen,
		ClockTick,
		ClockTock,
		ClockTickAlt,
		ClockTockAlt,
		ClockDongLight,
		TileGasp,
		TileEntrance,
		TileMovement,
		TileSlide,
		TileJoinClick,
		TilesSeparate,
		TileBinLand,
		TileFallHatch,
		TileSingleYay,
		TileSingleLaugh,
		ScoreboardGroupGiggle,
		ScoreboardBirdSwoop,
		ScoreboardGroupFail,
		GroupYay,
		ScoreboardSingleFail,
		ScoreboardTileLand,
		ChickeeEggClose,
		ChickeeEggOpen,
		WafbWrong,
		WafbGroupAww,
		CorrectAnswerBellAlt,
		CorrectAnswerBell,
		CafbTileFlip,
		CafbCuckooClock,
		CafbCuckooSpring,
		CafbTransition,
		CafbTileDance,
		BackgroundMusic,
		PendulumTickTocks
	}
}
