/*
 * Data behind a blurt: its current state, view data, default jump curve, and an event for state
 * changes.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal interface IBlurtModel
    {
        BlurtState BlurtState { get; set; }
        
        BlurtViewData ViewData { get; }

        BlurtJumpCurve DefaultJumpCurve { get; }

        event BlurtStateChangedHandler StateChanged;
    }
}
