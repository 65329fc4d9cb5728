/*
 * Walker data: a base vertical offset, an animator path and an active walk style that can be
 * changed.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public interface IWalkerModel
    {
        float BaseVerticalOffset { get; }
        WalkStyle ActiveWalkStyle { get; }
        void SetWalkStyle(WalkStyle walkStyle);
        string AnimatorPath { get; }
    }
}
