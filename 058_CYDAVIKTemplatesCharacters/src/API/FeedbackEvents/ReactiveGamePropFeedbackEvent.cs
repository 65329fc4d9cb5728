/*
 * Names the feedback kinds a reactive prop can be asked to react to.
 */
namespace CYDAVIK.TemplatesCharacters.API.FeedbackEvents
{
    public enum ReactiveGamePropFeedbackEvent
    {
        CorrectAnswer,
        WrongAnswer,
        Idle
    }
}
