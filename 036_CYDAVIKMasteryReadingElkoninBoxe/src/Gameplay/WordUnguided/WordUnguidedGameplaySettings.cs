/*
 * Collects the configuration for word-unguided play: data names, sound bank keys, paths, a color
 * blacklist, and the grouped voice-over and sound-effect key objects. As an IGameplaySettings it
 * is built once with every value and then only read, since each setter is private. Gameplay code
 * reaches keys by chaining, such as FeedbackVoKeys.GreatJob or SFXKeys.CardPop, so those nested
 * groups must be non-null when such paths are used.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.VoKeys;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.WordUnguided.VoKeys;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.WordUnguided
{
    internal class WordUnguidedGameplaySettings : IGameplaySettings
    {
        public string GameWorldDataName { get; private set; }
        public string LevelDataName { get; private set; }
        public string ElongatedWordBlendDataName { get; private set; }
        public string PhonemeBlendValuesDataName { get; private set; }
        public string FinalWordPhonemeValuesDataName { get; private set; }
        /// <summary>
        /// This array and ColorsBlacklist are kept by reference, so the caller's array and the
        /// property are the same object and later edits to either are seen by both.
        /// </summary>
        public string[] SoundBankKeys { get; private set; }
        public string CardSpritesDictionaryName { get; private set; }
        public NarratorVoKeys NarratorVoKeys { get; private set; }
        public BlurtVoKeys BlurtVoKeys { get; private set; }
        public InstructionVoKeys InstructionVoKeys { get; private set; }
        public FeedbackVoKeys FeedbackVoKeys { get; private set; }
        public string DeskColliderPath { get; private set; }
        public string[] ColorsBlacklist { get; private set; }
        public SFXKeys SFXKeys { get; private set; }

        /// <summary>
        /// No argument is checked for null or emptiness. The leading data-name strings are all
        /// taken by position, so swapping two of them still compiles and silently pairs the wrong
        /// name with a property.
        /// </summary>
        public WordUnguidedGameplaySettings(string gameWorldDataName, 
                                            string levelDataName, 
                                            string elongatedWordBlendDataName, 
                                            string phonemeBlendValuesDataName, 
                                            string finalWordPhonemeValuesDataName, 
                                            string[] soundBankKeys, 
                                            string cardSpritesDictionaryName, 
                                            NarratorVoKeys narratorVoKeys, 
                                            BlurtVoKeys blurtVoKeys, 
                                            InstructionVoKeys instructionVoKeys, 
                                            FeedbackVoKeys feedbackVoKeys,
                                            string deskColliderPath,
                                            string[] colorsBlacklist,
                                            SFXKeys sfxKeys)
        {
            GameWorldDataName = gameWorldDataName;
            LevelDataName = levelDataName;
            ElongatedWordBlendDataName = elongatedWordBlendDataName;
            PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
            FinalWordPhonemeValuesDataName = finalWordPhonemeValuesDataName;
            SoundBankKeys = soundBankKeys;
            CardSpritesDictionaryName = cardSpritesDictionaryName;
            NarratorVoKeys = narratorVoKeys;
            BlurtVoKeys = blurtVoKeys;
            InstructionVoKeys = instructionVoKeys;
            FeedbackVoKeys = feedbackVoKeys;
            DeskColliderPath = deskColliderPath;
            ColorsBlacklist = colorsBlacklist;
            SFXKeys = sfxKeys;
        }
    }
}
