/*
 * Holds a blurt's view data, default jump curve and current state, and raises StateChanged on
 * every state assignment, including repeats of the same value.
 */
namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtModel : IBlurtModel
    {
        private BlurtState _state;

        public BlurtModel(BlurtViewData viewData, BlurtJumpCurve defaultJumpCurve)
        {
            ViewData = viewData;
            DefaultJumpCurve = defaultJumpCurve;
            // Fires StateChanged before anyone can subscribe; the empty default handler absorbs
            // it.
            BlurtState = BlurtState.Idle;
        }

        public BlurtState BlurtState
        {
            get { return _state; }
            set { SetState(value); }
        }

        private void SetState(BlurtState state)
        {
            _state = state;
            StateChanged(this, new BlurtStateChangedArgs(_state));
        }

        public BlurtViewData ViewData { get; private set; }
        
        public BlurtJumpCurve DefaultJumpCurve { get; private set; }
        
        public event BlurtStateChangedHandler StateChanged = (x, y) => { };
    }
}
