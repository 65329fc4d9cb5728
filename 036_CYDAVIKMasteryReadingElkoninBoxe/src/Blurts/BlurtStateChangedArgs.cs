/*
 * Carries the new state with each BlurtModel state-change event; the state can only be set in the
 * constructor.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtStateChangedArgs
    {
        public BlurtState State { get; private set; }

        public BlurtStateChangedArgs(BlurtState state)
        {
            State = state;
        }
    }
}
