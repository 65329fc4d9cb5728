/*
 * Reports the inactivity level, sets the prompt state (optionally with a letter or phoneme), and
 * restarts or cancels its timer.
 */
namespace CYDAVIK.Mastery.Reading.SoundSlider {
	internal interface ISoundSliderInactivityService {
        int InactivityLevel { get; }
		void SetState(InactivityState state);
        void SetState(InactivityState state, string letterOrPhoneme);
        void RestartTimer();
        void CancelTimer();
	}
}
