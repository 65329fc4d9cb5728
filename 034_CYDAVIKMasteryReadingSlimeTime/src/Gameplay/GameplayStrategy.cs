/*
 * Two gameplay strategies; Demo, the first member, is the enum's default value.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Gameplay
{
    internal enum GameplayStrategy
    {
        Demo,
        PracticeFirst
    }
}
