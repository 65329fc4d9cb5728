/*
 * Difficulty levels for the game, ordered from Tutorial to Boss.
 */
namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public enum DifficultySetting
    {
        Tutorial,
        Easy,
        Medium,
        Hard,
        Boss
    }
}
