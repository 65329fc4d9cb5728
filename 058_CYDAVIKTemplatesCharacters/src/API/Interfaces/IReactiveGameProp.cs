/*
 * Contract for a spawned prop: initialize it once, ask it to react to feedback events, then
 * destroy it.
 */
using Cysharp.Threading.Tasks;

using CYDAVIK.TemplatesCharacters.API.FeedbackEvents;

namespace CYDAVIK.TemplatesCharacters.API.Interfaces
{
    public interface IReactiveGameProp
    {
        UniTask Initialize();
        UniTask PlayReactionToFeedbackEvent(ReactiveGamePropFeedbackEvent feedbackEventType);
        void Destroy();
    }
}
