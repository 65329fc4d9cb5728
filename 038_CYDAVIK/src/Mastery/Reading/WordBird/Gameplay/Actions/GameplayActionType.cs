/*
 * Lists round action kinds, including tutorial forms of isolate and build.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.Gameplay.Actions
{
    internal enum GameplayActionType
    {
        tutorial_isolate,
        tutorial_build,
        isolate,
        build,
        read,
        bonus_card
    }
}
