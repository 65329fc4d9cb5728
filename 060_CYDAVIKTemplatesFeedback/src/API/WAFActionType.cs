/*
 * Names the two outcomes a wrong-answer feedback play can return.
 */
namespace CYDAVIK.TemplatesFeedback.API
{
    public enum WAFActionType
    {
        RetryRound,
        NextRound
    }
}
