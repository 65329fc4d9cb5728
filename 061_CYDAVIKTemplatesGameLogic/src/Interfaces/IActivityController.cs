using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesGameLogic.Interfaces
{
    /// <summary>
    /// Runs the rounds of one activity; TemplateGameManager initializes it with the callback that
    /// ends the activity, then launches it.
    /// </summary>
    public interface IActivityController
    {
        UniTask Initialize(Action onActivityEnd);
        UniTask LaunchActivity();
        void TriggerDebugNextRound();
        void TriggerDebugRetryRound();
    }
}
