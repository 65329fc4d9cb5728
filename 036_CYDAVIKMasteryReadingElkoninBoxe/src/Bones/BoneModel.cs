/*
 * Holds a bone's state and shadow data and raises StateChanged on every State assignment, even
 * when the value is unchanged.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class BoneModel : IBoneModel
    {
        public event BoneStateChangedHandler StateChanged;

        public ShadowViewData ShadowViewData { get; set; }

        private BoneState _state;
        public BoneState State
        {
            get => _state;
            set => SetState(value);
        }

        public BoneModel(ShadowViewData shadowViewData)
        {
            // The empty handler is subscribed before State is set to Idle, so the raise in
            // SetState never hits a null event.
            StateChanged += delegate{};
            State = BoneState.Idle;

            ShadowViewData = shadowViewData;
        }

        private void SetState(BoneState state)
        {
            _state = state;
            StateChanged(this, new BoneStateChangedArgs(_state));
        }
    }

    internal class BoneStateChangedArgs
    {
        public BoneState State { get; private set; }

        public BoneStateChangedArgs(BoneState state)
        {
            State = state;
        }
    }
}
