/*
 * Carries the new blurt state delivered with each StateChanged event.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtStateChangedArgs
    {
        public BlurtStateChangedArgs(BlurtState state)
        {
            State = state;
        }

        public BlurtState State { get; private set; }
    }
}
