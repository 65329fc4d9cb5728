/*
 * Enums whose member names serve as Animator parameter and state names for tiles, the chickadee,
 * the cameras, the bird house and its slider, the cuckoo and the read-aloud UI. Code passes a
 * member's ToString result to the Animator, so each name must match the animator controller's
 * parameter exactly. Renaming a member breaks that link.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    public class WordBirdAnimationData
    {
        /// <summary>
        /// Used with SetTrigger; WordBirdTileAssetManager fires PhonemesNoJump this way after
        /// setting the phoneme blend value.
        /// </summary>
        public enum WordBirdTileAnimationTriggers
        {
            Disappointed,
            Flip,
            FlipReturn,
            WAMoveMid,
            HopHatchL,
            HopHatchM,
            HopHatchR,
            LargeWA,
            HopAway1, // move 1 spot to the left
            HopAway3, // move 3 spots to the left
            UnusedExit_HopIntoHatch,
            PhonemesNoJump,
            Reset,
            IdleBreak
        }
        
        public enum WordBirdTileAnimationStates
        {
            Tile_UnusedHopIntoHatch
        }
        
        public enum WordBirdTileAnimationBools
        {
            Celebrate,
            UnusedExit_WalkRt,
            UnusedExit_WalkLf
        }
        
        
        public enum ChickadeeAnimationTriggers
        {
            TapLarge,
            TapClosed,
            NuhUh,
            Reset
        }
        
        public enum ChickadeeAnimationInts
        {
            ClosedIdleBreakInt
        }
        
        public enum ChickadeeAnimationBools
        {
            Open,
            Speaking
        }
        
        
        public enum WorldCameraAnimationStates
        {
            PulledOut
        }
        
        public enum WorldCameraAnimationBools
        {
            In
        }
        
        
        public enum BirdHouseAnimationTriggers
        {
            Pen_Up
        }
        
        public enum BirdHouseAnimationStates
        {
            DoorsClosed
        }
        
        public enum BirdHouseAnimationBools
        {
            Hatch_Open,
            ButtonEnabled
        }
        
        
        public enum BirdHouseSliderAnimationTriggers
        {
            LightAttract,
            LightOff,
            PosAttract,
            PosDefault
        }
        
        public enum CuckooAnimationStates
        {
            Idle_In
        }
        
        /// <summary>
        /// WordBirdWorldController.ToggleReadAloudUi reads and sets Active with GetBool and
        /// SetBool, so the read-aloud animator needs a bool parameter by this name.
        /// </summary>
        public enum WorldReadAloudAnimationTriggers
        {
            Active
        }
    }
}
