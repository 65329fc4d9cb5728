/*
 * Bundles the data names, key arrays and key-holder objects that a single guided session is
 * configured with, all passed in once through the constructor. Every property has a private
 * setter, and only the constructor assigns them, so other classes can read them but never replace
 * them. The VoKeys objects and SFXKeys are stored as the given instances, so the creator and this
 * object share them.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided
{
    using CYDAVIK.GameSdk.V1.Interfaces;
    using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
    using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SingleGuided.VoKeys;
    using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.VoKeys;

    /// <summary>
    /// Implements IGameplaySettings as plain data, with no validation, defaults or derived values.
    /// </summary>
    internal class SingleGuidedGameplaySettings : IGameplaySettings
    {
        #region Members

        public string GameWorldDataName { get; private set; }

        public string LevelDataName { get; private set; }

        public string ElongatedWordBlendDataName { get; private set; }

        public string PhonemeBlendValuesDataName { get; private set; }

        public string FinalWordPhonemeValuesDataName { get; private set; }

        /// <summary>
        /// The array reference is stored directly, so later changes to the caller's array elements
        /// show through here. The private setter only stops the property itself from being
        /// reassigned.
        /// </summary>
        public string[] SoundBankKeys { get; private set; }

        public string CardSpritesDictionaryName { get; private set; }

        public NarratorVoKeys NarratorVoKeys { get; private set; }

        public BlurtVoKeys BlurtVoKeys { get; private set; }

        public InstructionVoKeys InstructionVoKeys { get; private set; }

        public TutorialVoKeys TutorialVoKeys { get; private set; }

        public FeedbackVoKeys FeedbackVoKeys { get; private set; }

        public LevelOutroVoKeys LevelOutroVoKeys { get; private set; }

        public string DeskColliderPath { get; private set; }

        /// <summary>
        /// Like SoundBankKeys, this array is kept by reference, and it stays null or empty if it is
        /// passed that way, because nothing checks it.
        /// </summary>
        public string[] ColorsBlacklist { get; private set; }

        public SFXKeys SFXKeys { get; private set; }

        #endregion Members

        #region Methods

        /// <summary>
        /// Copies each argument into its matching property, one to one. Many parameters share the
        /// type string, so swapping two of them at a call site still compiles and goes unnoticed.
        /// </summary>
        public SingleGuidedGameplaySettings(
            string gameWorldDataName,
            string levelDataName,
            string elongatedWordBlendDataName,
            string phonemeBlendValuesDataName,
            string finalWordPhonemeValuesDataName,
            string[] soundBankKeys,
            string cardSpritesDictionaryName,
            NarratorVoKeys narratorVoKeys,
            BlurtVoKeys blurtVoKeys,
            InstructionVoKeys instructionVoKeys,
            TutorialVoKeys tutorialVoKeys,
            FeedbackVoKeys feedbackVoKeys,
            LevelOutroVoKeys levelOutroVoKeys,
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
            TutorialVoKeys = tutorialVoKeys;
            FeedbackVoKeys = feedbackVoKeys;
            LevelOutroVoKeys = levelOutroVoKeys;
            DeskColliderPath = deskColliderPath;
            ColorsBlacklist = colorsBlacklist;
            SFXKeys = sfxKeys;
        }

        #endregion Methods
    }
}
