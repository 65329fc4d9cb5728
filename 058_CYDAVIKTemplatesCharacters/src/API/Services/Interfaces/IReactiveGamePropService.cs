/*
 * Round-level facade over a single prop: create it under a parent transform at round start,
 * forward feedback events to it, then clean it up.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;
using CYDAVIK.TemplatesCharacters.API.FeedbackEvents;

namespace CYDAVIK.TemplatesCharacters.API.Services.Interfaces
{
    public interface IReactiveGamePropService
    {
        UniTask CreateGamePropForCurrentRound(Transform gamePropParent);
        void CleanUpGamePropForCurrentRound();
        UniTask PlayReactionToFeedbackEvent(ReactiveGamePropFeedbackEvent feedbackEventEnum);
    }
}
