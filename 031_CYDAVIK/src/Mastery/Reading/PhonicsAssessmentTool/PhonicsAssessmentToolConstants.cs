/*
 * Shared timing and motion values for tile input, tile movement and the slider, plus the Animator
 * trigger names set on tiles.
 */
namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public class PhonicsAssessmentToolConstants
    {
        public const float ClickHoldTimeoutThreshold = 0.25f;
        public const float ClickZoneThreshold = 10f;
        
        public const float TileJumpPower = 0.02f;
        public const float TileJumpDuration = 0.5f;
        public const float TileRepositionDuration = 0.2f;
        public const float SliderReturnDuration = 0.2f;
        
        /// <summary>
        /// Passed to Animator.SetTrigger, so each must match a trigger parameter name in the tile's
        /// Animator controller.
        /// </summary>
        public const string TilePhonemesNoJumpAnimTrigger = "PhonemesNoJump";
        public const string TileIdleBreakAnimTrigger = "IdleBreak";
        public const string TileDisappointedAnimTrigger = "Disappointed";
        public const string TileResetAnimTrigger = "Reset";
    }
}
