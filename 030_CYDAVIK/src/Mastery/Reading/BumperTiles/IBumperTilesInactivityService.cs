/*
 * Idle-prompt timer: Init supplies the feedback callback and target letter, then RestartTimer and
 * CancelTimer control the countdown.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public delegate IPromise OnInactivityFeedbackDelegate();

    internal interface IBumperTilesInactivityService
    {
        void Init(OnInactivityFeedbackDelegate OnInactivityFeedback, string targetLetter);
        int InactivityLevel { get; }
        void RestartTimer();
        void CancelTimer();
    }
}
