/*
 * States the inactivity service can be in.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Inactivity
{
    internal enum InactivityState
    {
        None,
        DoneButton,
        TapTheCheckMark,
        Knob,
        WA0Idle,
        WA1Idle,
        WA2Idle,
        WA0Immediate,
        WA1Immediate,
        WA2Immediate,
        /// <summary>
        /// Maintain is given None's value, so the two compare equal and code cannot tell them
        /// apart.
        /// </summary>
        Maintain = None
    }
}
