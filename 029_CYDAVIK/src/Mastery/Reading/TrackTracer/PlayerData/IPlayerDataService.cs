namespace CYDAVIK.Mastery.Reading.TrackTracer.PlayerData
{
    /// <summary>
    /// Which round of the current level is being played.
    /// </summary>
    internal interface IPlayerDataService
    {
        void ResetForLevel();
        void ResetForRound();
    }
}
