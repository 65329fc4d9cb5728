/*
 * Numbers the tile animations 0x00 to 0x11, then lists alias names, each set explicitly equal to
 * one base animation. Parsing an alias therefore yields that base value; for example, Tap and Hit
 * both give Tapped, which is 2.
 */
namespace CYDAVIK.Reading.TilesService.Data
{
    public enum TilesAnimationType
    {
        /// <summary>
        /// None is zero, so it is the value of a field of this type that has never been assigned.
        /// </summary>
        None                        = 0x00,
        Idle                        = 0x01,
        Tapped                      = 0x02,
        TappedNoJump                = 0x03,
        Attract                     = 0x04,
        Dragging                    = 0x05,
        Dropped                     = 0x06,
        CorrectAnswer               = 0x07,
        PersistentCorrectAnswer     = 0x08,
        WrongAnswer                 = 0x09,
        PersistentSelect            = 0x0a,
        Flip                        = 0x0b,
        FlipReturn                  = 0x0c,
        SayWord                     = 0x0d,
        DragDisabled                = 0x0e,
        Still                       = 0x0f,
        Morph                       = 0x10,
        PersistentSelectNoJump      = 0x11,
        // The names the word layouts use for the same animations
        Base = Idle, Reset = Idle, Available = Idle, IdleGrowIn = Idle, Unmatched = Idle, ReturnToTileBank = Idle,
        Groovy_Idle_Needs_disabling_in_depth = Idle, TileAnimIdleMonoMulti = Idle, HoverOut = Idle,
        Tap = Tapped, Click = Tapped, Hit = Tapped, TileAnimZoomInMono = Tapped,
        Wiggling = Attract, Bounce = Attract, TileBounce = Attract, AngWulp_Bounce = Attract, Hover = Attract, Look = Attract,
        Undercall_Code_DoNotUse_Hook_Outwards = Attract, Count_by_One_Meet_T = Attract,
        Dragged = Dragging, PickedUp = Dragging, Lift = Dragging, GrabFromDragger = Dragging, HoverPickup = Dragging,
        DROPTHUMP = Dropped, RelaseThereEffect = Dropped, Land = Dropped, Lower = Dropped,
        Correct = CorrectAnswer, CA = CorrectAnswer, Celebrate = CorrectAnswer, Yay = CorrectAnswer, AngWulp_Success = CorrectAnswer, Like = CorrectAnswer,
        Wrong = WrongAnswer, WA = WrongAnswer, Incorrect = WrongAnswer, WrongAnswerOne = WrongAnswer, Disappointed = WrongAnswer,
        /// <summary>
        /// None, TappedNoJump, PersistentCorrectAnswer, FlipReturn, Still and
        /// PersistentSelectNoJump are the base values that no alias points to.
        /// </summary>
        Selected = PersistentSelect, ANSWEROPTIONFLOP = Flip, MergeFlipped = Flip, TileMerge = Morph, Swap = Morph, CantDrag = DragDisabled,
        Audio = SayWord, HoverSound = SayWord, SentenceVO = SayWord, VO = SayWord, VoiceOverHighlight = SayWord,
    }


}
