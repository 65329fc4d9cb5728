using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.TemplatesFeedback.API.Interfaces
{
    /// <summary>
    /// Correct answer feedback service. ConfigureVFXAnchor is meant to be awaited before PlayVFX.
    /// </summary>
    public interface ICAFeedbackService
    {
        /// <summary>
        /// Plays feedback based on the specified CAF (Correct Answer Feedback) type and parameters.
        /// </summary>
        /// <param name="cafItem">An object providing the scenario needed for CAF playback.</param>
        /// <returns>UniTask</returns>
        UniTask PlayFeedback(JToken cafItem);

        UniTask ConfigureVFXAnchor(Transform anchor);

        void PlayVFX();

    }
}
