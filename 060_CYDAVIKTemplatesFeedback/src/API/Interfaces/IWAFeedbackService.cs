using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.TemplatesFeedback.API.Interfaces
{
    /// <summary>
    /// Wrong answer feedback service. The VFX anchor has to be configured before PlayVFX.
    /// </summary>
    public interface IWAFeedbackService
    {
        /// <summary>
        /// Plays feedback based on the specified WAF (Wrong Answer Feedback) type and parameters.
        /// </summary>
        /// <param name="wafData">An object containing the scenario, retry count, and any additional data required by the WAF feedback.</param>
        /// <param name="retryCount">Current Retry Round</param>
        /// <param name="skipHostAnimation">Set to skip the host animation if applicable on the caller's side</param>
        /// <returns>WAFActionType (DEFAULT RetryRound) </returns>
        UniTask<WAFActionType> PlayWAF(JToken wafData, int retryCount, bool skipHostAnimation = false);

        /// <summary>
        /// Plays the host animation from WAF reference asset sheets.
        /// </summary>
        /// <returns>UniTask</returns>
        UniTask PlayHostAnimation();

        UniTask ConfigureVFXAnchor(Transform anchor);

        void PlayVFX();
    }
}
