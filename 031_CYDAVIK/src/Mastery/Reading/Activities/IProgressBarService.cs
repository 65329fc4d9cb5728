/*
 * Per-user progress bar driven by added play time. It reads back current and added progress,
 * clears added time, and checks and claims an earned reward. It also tracks a tutorial-seen flag
 * and offers a reset for FTUE done.
 */
#nullable enable
namespace CYDAVIK.Mastery.Reading.Activities
{
    public interface IProgressBarService
    {
        bool UpdateProgressBar();
        float GetCurrentProgressPercent();
        void AddPlayTime(float timeInSeconds);
        float GetProgressPercentAdded();
        void ClearAddTime();
        bool DidUserEarnReward();
        void ClaimReward();
        bool HasSeenTutorial();
        void MarkTutorialSeen();
        string UserId { get; set; }
        void ResetProgressBarForFTUEDone();
    }
}
