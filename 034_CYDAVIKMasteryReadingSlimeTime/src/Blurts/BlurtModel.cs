/*
 * Holds a blurt's view data, default jump curve and state. Every state assignment raises
 * StateChanged, even when the value does not change.
 */
namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtModel : IBlurtModel
    {
        public BlurtViewData ViewData { get; private set; }
        public BlurtJumpCurve DefaultJumpCurve { get; private set; }

        private BlurtState _state;
        public BlurtState BlurtState
        {
            set { SetState(value); }
            get { return _state; }
        }

        /// <summary>
        /// The empty default delegate lets SetState invoke the event with no subscribers attached.
        /// </summary>
        public event BlurtStateChangedHandler StateChanged = delegate { };

        public BlurtModel(BlurtViewData viewData, BlurtJumpCurve defaultJumpCurve)
        {
            ViewData = viewData;
            DefaultJumpCurve = defaultJumpCurve;
            // Goes through SetState, but no outside handler can be attached yet, so only the
            // default delegate hears Idle.
            BlurtState = BlurtState.Idle;
        }

        private void SetState(BlurtState state)
        {
            _state = state;
            StateChanged(this, new BlurtStateChangedArgs(_state));
        }
    }
}
