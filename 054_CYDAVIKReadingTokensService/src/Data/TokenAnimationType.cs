/*
 * Animation states a token can play; each value keys one entry in the animation settings table.
 */
namespace CYDAVIK.Reading.TokensService.Data
{
    public enum TokenAnimationType
    {
        None,
        Idle,
        Tapped,
        Dragging,
        Dropped,
        CorrectAnswer,
        PersistentCorrectAnswer,
        WrongAnswer,
        PersistentSelect,
        Wiggle,
    }
}
