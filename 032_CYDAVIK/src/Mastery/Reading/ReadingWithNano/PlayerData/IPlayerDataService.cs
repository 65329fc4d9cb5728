/*
 * Tracks round progress within a level: the round count, the current index, resets, and advancing
 * to the next round.
 */
namespace CYDAVIK.Mastery.Reading.ReadingWithNano.PlayerData
{
  internal interface IPlayerDataService
  {
    int RoundsCountInLevel { get; }
    int CurrentRoundIndex { get; }

    void ResetForLevel();
    void ResetForRound();

    bool DoesNextRoundExist();

    bool TryProceedToNextRound();
  }
}
