/*
 * Enumerations of round types, blending styles and sound keys, and an audio manager that plays,
 * stops and times clips chosen by a word or phoneme key plus a variable string.
 */
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.PhonicsAssessmentTool
{
    public enum RoundType
    {
        TutorialIsolateTheLetter, TutorialBuildAWord, IsolateTheLetter, BuildAWord, FindTheWord
    }

    public enum WordBlendingStyle
    {
        PhonemeReading, PartialBlending, Elongated
    }

    public enum WordSoundKeys
    {
        Exclamatory, Elongated, PartiallyBlended
    }

    public enum PhonemeSoundKeys
    {
        Normal, Elongated, ElongatedNasal,
        /// <summary>A plainly sounded (not elongated) phoneme: the normal clip.</summary>
        Enunciated = Normal
    }

    public interface IPhonicsAssessmentToolAudioManager
    {
        IPromise Play(WordSoundKeys key, string variable);
        IPromise Play(PhonemeSoundKeys key, string variable);
        void Stop(WordSoundKeys key, string variable);
        void Stop(PhonemeSoundKeys key, string variable);
        /// <summary>
        /// By default there is no delay before the clip and a wait of 0.25 after it.
        /// </summary>
        IPromise PlayWithDelays(WordSoundKeys key, string variable, float delay = 0.0f, float waitAfter = 0.25f);
        IPromise PlayWithDelays(PhonemeSoundKeys key, string variable, float delay = 0.0f, float waitAfter = 0.25f);
        /// <summary>
        /// Each key enum has its own overload of Play, Stop, PlayWithDelays and
        /// GetSoundClipDuration.
        /// </summary>
        float GetSoundClipDuration(PhonemeSoundKeys key, string variable);
        float GetSoundClipDuration(WordSoundKeys key, string variable);
    }
}
