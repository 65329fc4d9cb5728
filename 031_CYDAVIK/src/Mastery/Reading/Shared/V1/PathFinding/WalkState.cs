/*
 * Walk phases: a start state, three jump phases, then cancelled or completed.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public enum WalkState
    {
        ToStart,
        PreJump,
        InJump,
        PostJump,
        WalkCancelled,
        WalkCompleted
    }
}
