/*
 * Data behind a blurt controller: its sound id, state, view data and jump curve, plus the
 * StateChanged event.
 */
using CYDAVIK.SpruceMVC.Interfaces;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal interface IBlurtModel
    {
        string SoundId { get; set; }
        BlurtState BlurtState { get; set; }
        BlurtViewData ViewData { get; }
        BlurtJumpCurve DefaultJumpCurve { get; }

        event BlurtStateChangedHandler StateChanged;
    }
}
