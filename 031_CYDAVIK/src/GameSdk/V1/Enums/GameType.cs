/*
 * Kinds of game, each pinned to an explicit number from 0 to 5.
 */
namespace CYDAVIK.GameSdk.V1.Enums
{
	public enum GameType
	{
		Game = 0,
		MultiLevelGame = 1,
		ShowWhatYouKnow = 2,
		WorkAlongVideo = 3,
		MultiplayerGame = 4,
		TicketGame = 5
	}
}
