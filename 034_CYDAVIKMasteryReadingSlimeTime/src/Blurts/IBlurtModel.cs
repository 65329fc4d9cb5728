/*
 * Blurt model: current state, view data and default jump curve, with a StateChanged event of the
 * shared handler type.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal interface IBlurtModel
    {
        BlurtState BlurtState { get; set; }

        BlurtViewData ViewData { get; }

        BlurtJumpCurve DefaultJumpCurve { get; }

        event BlurtStateChangedHandler StateChanged;
    }
}
