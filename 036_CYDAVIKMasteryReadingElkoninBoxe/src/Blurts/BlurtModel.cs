/*
 * Holds one Blurt's sound id, view data, jump curve and state. Every state assignment raises
 * StateChanged, even when the value does not change, and BlurtController re-raises it.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtModel : IBlurtModel
    {
        BlurtState _state;

        public event BlurtStateChangedHandler StateChanged;

        public string SoundId { get; set; }
        public BlurtState BlurtState
        {
            get => _state;
            set => SetState(value);
        }
        
        public BlurtViewData ViewData { get; private set; }
        public BlurtJumpCurve DefaultJumpCurve { get; private set; }

        public BlurtModel(BlurtViewData viewData, BlurtJumpCurve defaultJumpCurve)
        {
            // The empty handler is set before BlurtState is assigned, so the initial Idle raises
            // an event with no subscribers yet and no null error.
            StateChanged = (e, m) => { };
            ViewData = viewData;
            DefaultJumpCurve = defaultJumpCurve;
            BlurtState = BlurtState.Idle;
        }

        void SetState(BlurtState state)
        {
            _state = state;
            StateChanged(this, new BlurtStateChangedArgs(_state));
        }
    }
}
