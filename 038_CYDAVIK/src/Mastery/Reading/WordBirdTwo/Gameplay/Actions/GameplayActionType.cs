/*
 * Names gameplay action kinds with explicit values: tutorial_read is 6, after bonus_card, and
 * Unknown is 7.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions
{
    internal enum GameplayActionType
    {
        tutorial_isolate = 0,
        tutorial_build = 1,
        isolate = 2,
        build = 3,
        read = 4,
        bonus_card = 5,
        tutorial_read = 6,
        Unknown = 7
    }
}
