/*
 * Lists the kinds of round action; tutorial is an alias with the same value as tutorial_remove.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions
{
    internal enum GameplayActionType
    {
        tutorial_remove,
        @remove,
        tutorial_substitute,
        substitute,
        bonus_card,
        no_action,
        tutorial = tutorial_remove
    }
}
