/*
 * Holds what a walker reads: the vertical offset and animator path used by the view, and the walk
 * style used to plan steps, which SetWalkStyle can replace after construction.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.Shared.V1.PathFinding
{
    public class WalkerModel : IWalkerModel
    {
        public float BaseVerticalOffset { get; private set; }
        public WalkStyle ActiveWalkStyle { get; private set; }
        public string AnimatorPath { get; private set; }
        
        public WalkerModel(float baseVerticalOffset, WalkStyle walkStyle, string animatorPath)
        {
            BaseVerticalOffset = baseVerticalOffset;
            ActiveWalkStyle = walkStyle;
            AnimatorPath = animatorPath;
        }
        
        public void SetWalkStyle(WalkStyle walkStyle)
        {
            ActiveWalkStyle = walkStyle;
        }
    }
}
