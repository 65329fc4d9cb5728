/*
 * Three fly slots whose values are fly array indices, plus INVALID.
 */
namespace Activities.FrogFeeder.Scripts.Unity
{
    public enum FlyPosition
    {
        TOP = 0,
        MID = 1,
        BOTTOM = 2,
        INVALID = 3,
    }
}
