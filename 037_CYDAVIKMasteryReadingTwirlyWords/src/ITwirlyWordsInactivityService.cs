/*
 * Declares the inactivity service contract: it takes game audio data and a current
 * InactivityState, optionally with a letter or phoneme. It also exposes pause, resume, restart and
 * cancel for its timer and an integer inactivity level.
 */
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal interface ITwirlyWordsInactivityService
    {
        int InactivityLevel { get; }

        void SetAudioData(GameAudioData gameAudioData);
        void SetState(InactivityState state);
        void SetState(InactivityState state, string letterOrPhoneme);
        void PauseTimer();
        void ResumeTimer();
        void RestartTimer();
        void CancelTimer();
    }

    public enum InactivityState
    {
        None,
        NarrBawDragTheTileToMakeTheWordFormat,
        NarrBawDragTheTilesToMakeTheWordFormat,
        NarrBawThatsRightNowTapHere,
        NarrBawGreatNowTapHereForTheNextWord,
        NarrItwTapTheButtonWhenYouSeeTheWordFormat,
        NarrBawWafbDragToTheCarouselFormat1,
        NarrBawDragHereFormat
    }
}
