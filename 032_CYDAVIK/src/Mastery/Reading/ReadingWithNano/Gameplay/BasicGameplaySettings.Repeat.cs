/*
 * Holds the read-only configuration for one reading-with-Nano level as plain data objects that
 * GameplayController reads through IGameplaySettings. BasicGameplaySettings is the root: it
 * carries content names, indexes, a font size, string arrays and references to the smaller holders
 * NarratorVoKeys, StoryVoKeys, ModeSettings, HelpingHandViewData and an array of DynamicBundles.
 * Every property has a private setter and is written only in its type's constructor, so each
 * object is complete once built and no shown member changes it later. None of the constructors
 * checks its arguments, so nulls and empty arrays are stored exactly as given.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// Root settings type, usable as the TData of GameplayController, whose setup chain reads
    /// GameWorldDataName, SoundBankKeys, CardSpritesDictionaryName and ColorsBlacklist from it.
    /// </summary>
    internal class BasicGameplaySettings : IGameplaySettings
    {
        public string GameWorldDataName { get; private set; }
        public string PhonemeBlendValuesDataName { get; private set; }
        public string LevelDataName { get; private set; }
        public bool IsGameVersion2 { get; private set; }
        
        public int VehicleSetIndex { get; private set; }

        public int IntroIndex { get; private set; }

        public float FontSize { get; private set; }

        /// <summary>
        /// Each key becomes a sound bank content item during controller setup; an empty array makes
        /// that step log and resolve at once, while a null array throws in its foreach.
        /// </summary>
        public string[] SoundBankKeys { get; private set; }

        /// <summary>
        /// Typed as string[]; inside this class the name Sentences means this property, not the
        /// Sentences wrapper class declared below in the same namespace.
        /// </summary>
        public string[] Sentences { get; private set; }

        public string CardSpritesDictionaryName { get; private set; }

        public NarratorVoKeys NarratorVoKeys { get; private set; }
        public StoryVoKeys StoryVoKeys { get; private set; }
        public ModeSettings ModeSettings { get; private set; }
        public string LevelName { get; private set; }
        public string HelpingHandViewPath { get; private set; }
        public HelpingHandViewData HelpingHandViewData { get; private set; }

        /// <summary>
        /// Handed to the world controller's Setup together with the whole settings object.
        /// </summary>
        public string[] ColorsBlacklist { get; private set; }
        
        /// <summary>
        /// Kept as passed, so entries may be null and their indexes are not checked for order or
        /// duplicates.
        /// </summary>
        public DynamicBundles[] DynamicBundles { get; private set; }


        /// <summary>
        /// Assigns each argument to its property with no validation; arrays are stored by
        /// reference, not copied, so later edits by the caller show through. Arguments are
        /// positional and many neighbours share a type, e.g. levelDataName is second while
        /// levelName is second to last, so swapping two strings still compiles and silently stores
        /// the wrong content name.
        /// </summary>
        public BasicGameplaySettings(
            string gameWorldDataName,
            string levelDataName,
            bool isGameVersion2,
            int vehicleSetIndex,
            int introIndex,
            float fontSize,
            string phonemeBlendValuesDataName,
            string[] soundBankKeys,
            string[] sentences,
            string cardSpritesDictionaryName,
            NarratorVoKeys narratorVoKeys,
            StoryVoKeys storyVoKeys,
            ModeSettings modeSettings,
            string helpingHandViewPath,
            HelpingHandViewData helpingHandViewData,
            string[] colorsBlacklist,
            string levelName,
            DynamicBundles[] dynamicBundles)
        {
            GameWorldDataName = gameWorldDataName;
            LevelDataName = levelDataName;
            IsGameVersion2 = isGameVersion2;
            VehicleSetIndex = vehicleSetIndex;
            IntroIndex = introIndex;
            FontSize = fontSize;
            PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
            SoundBankKeys = soundBankKeys;
            StoryVoKeys = storyVoKeys;
            ModeSettings = modeSettings;
            CardSpritesDictionaryName = cardSpritesDictionaryName;
            Sentences = sentences;
            NarratorVoKeys = narratorVoKeys;
            HelpingHandViewPath = helpingHandViewPath;
            HelpingHandViewData = helpingHandViewData;
            ColorsBlacklist = colorsBlacklist;
            LevelName = levelName;
            DynamicBundles = dynamicBundles;
        }
    }
    
    /// <summary>
    /// Wraps a string array under SentencesArray; it is a separate type from the string[] Sentences
    /// property of BasicGameplaySettings.
    /// </summary>
    internal class Sentences
    {
        public string[] SentencesArray { get; private set; }

        /// <summary>
        /// Keeps the given array reference rather than a copy.
        /// </summary>
        public Sentences(string[] sentences)
        {
            SentencesArray = sentences;
        }
    }

    /// <summary>
    /// Holds 27 string keys, one read-only property each, set only by the constructor.
    /// </summary>
    internal class NarratorVoKeys
    {
        public string StorySpecificNanoLiked { get; private set; }
        public string DragTheSliderAndReadOutLoud { get; private set; }
        public string DragTheSliderAndReadOutLoudWithMe { get; private set; }
        public string BibBibbityByeBye { get; private set; }
        public string HipHippityHurray { get; private set; }
        public string KeepReadingOutLoudAfterNano { get; private set; }
        public string KeepReadingOutLoudWithNano { get; private set; }
        public string LetsGoToTheFirstPage { get; private set; }
        public string LetsGoToTheNextPage { get; private set; }
        public string LetsReadTheStoryAgain { get; private set; }
        public string NanoWillReadFirst { get; private set; }
        public string NoppityNo { get; private set; }
        public string NowItsYourTurnToRead { get; private set; }
        public string NowLetsReadTogether { get; private set; }
        public string OhKiddyDoke { get; private set; }
        public string ReadyToReadWithNano { get; private set; }
        public string TapTheArrowButton { get; private set; }
        public string TapTheArrowButtonToGoToTheNextPage { get; private set; }
        public string TapTheEarButtonToHearMeRead { get; private set; }
        public string TapYesToReadTheStoryAgain { get; private set; }
        public string ThanksForReadingWithNano { get; private set; }
        public string TheEnd { get; private set; }
        public string TryReadingThatAgain { get; private set; }
        public string WeDidIt { get; private set; }
        public string WhoaThatWasALittleTooFast { get; private set; }
        public string YepYippityYes { get; private set; }
        public string YipYippityYay { get; private set; }

        /// <summary>
        /// The parameter list does not follow the property order: dragTheSliderAndReadOutLoud comes
        /// first and storySpecificNanoLiked second, so positional callers must follow this list.
        /// Every parameter is a string, so an argument in the wrong slot compiles and stores the
        /// wrong key.
        /// </summary>
        public NarratorVoKeys(
            string dragTheSliderAndReadOutLoud,
            string storySpecificNanoLiked,
            string dragTheSliderAndReadOutLoudWithMe,
            string bibBibbityByeBye,
            string hipHippityHurray,
            string keepReadingOutLoudAfterNano,
            string keepReadingOutLoudWithNano,
            string letsGoToTheFirstPage,
            string letsGoToTheNextPage,
            string letsReadTheStoryAgain,
            string nanoWillReadFirst,
            string noppityNo,
            string nowItsYourTurnToRead,
            string nowLetsReadTogether,
            string ohKiddyDoke,
            string readyToReadWithNano,
            string tapTheArrowButton,
            string tapTheArrowButtonToGoToTheNextPage,
            string tapTheEarButtonToHearMeRead,
            string tapYesToReadTheStoryAgain,
            string thanksForReadingWithNano,
            string theEnd,
            string tryReadingThatAgain,
            string weDidIt,
            string whoaThatWasALittleTooFast,
            string yepYippityYes,
            string yipYippityYay)
        {
            // Assignments are matched by name, which is why the reordered parameters still land in
            // the matching properties.
            StorySpecificNanoLiked = storySpecificNanoLiked;
            DragTheSliderAndReadOutLoud = dragTheSliderAndReadOutLoud;
            DragTheSliderAndReadOutLoudWithMe = dragTheSliderAndReadOutLoudWithMe;
            BibBibbityByeBye = bibBibbityByeBye;
            HipHippityHurray = hipHippityHurray;
            KeepReadingOutLoudAfterNano = keepReadingOutLoudAfterNano;
            KeepReadingOutLoudWithNano = keepReadingOutLoudWithNano;
            LetsGoToTheFirstPage = letsGoToTheFirstPage;
            LetsGoToTheNextPage = letsGoToTheNextPage;
            LetsReadTheStoryAgain = letsReadTheStoryAgain;
            NanoWillReadFirst = nanoWillReadFirst;
            NoppityNo = noppityNo;
            NowItsYourTurnToRead = nowItsYourTurnToRead;
            NowLetsReadTogether = nowLetsReadTogether;
            OhKiddyDoke = ohKiddyDoke;
            ReadyToReadWithNano = readyToReadWithNano;
            TapTheArrowButton = tapTheArrowButton;
            TapTheArrowButtonToGoToTheNextPage = tapTheArrowButtonToGoToTheNextPage;
            TapTheEarButtonToHearMeRead = tapTheEarButtonToHearMeRead;
            TapYesToReadTheStoryAgain = tapYesToReadTheStoryAgain;
            ThanksForReadingWithNano = thanksForReadingWithNano;
            TheEnd = theEnd;
            TryReadingThatAgain = tryReadingThatAgain;
            WeDidIt = weDidIt;
            WhoaThatWasALittleTooFast = whoaThatWasALittleTooFast;
            YepYippityYes = yepYippityYes;
            YipYippityYay = yipYippityYay;
        }
    }

    /// <summary>
    /// Fourteen fixed numbered slots, StorySentence0 through StorySentence13, plus NewStoryFormat,
    /// which can carry any number of keys in one array.
    /// </summary>
    internal class StoryVoKeys
    {
        public string StorySentence0 { get; private set; }
        public string StorySentence1 { get; private set; }
        public string StorySentence2 { get; private set; }
        public string StorySentence3 { get; private set; }
        public string StorySentence4 { get; private set; }
        public string StorySentence5 { get; private set; }
        public string StorySentence6 { get; private set; }
        public string StorySentence7 { get; private set; }
        public string StorySentence8 { get; private set; }
        public string StorySentence9 { get; private set; }
        public string StorySentence10 { get; private set; }
        public string StorySentence11 { get; private set; }
        public string StorySentence12 { get; private set; }
        public string StorySentence13 { get; private set; }
        /// <summary>
        /// Stored by reference with no length check; it may be null or empty regardless of the
        /// numbered keys.
        /// </summary>
        public string[] NewStoryFormat{ get; private set; }
        
        /// <summary>
        /// Word-spelled parameters map to numbered properties in order, e.g. storySentenceThirteen
        /// is stored in StorySentence13.
        /// </summary>
        public StoryVoKeys(
                string storySentenceZero,
                string storySentenceOne,
                string storySentenceTwo,
                string storySentenceThree,
                string storySentenceFour,
                string storySentenceFive,
                string storySentenceSix,
                string storySentenceSeven,
                string storySentenceEight,
                string storySentenceNine,
                string storySentenceTen,
                string storySentenceEleven,
                string storySentenceTwelve,
                string storySentenceThirteen,
                string [] newStoryFormat)
        {
            StorySentence0 = storySentenceZero;
            StorySentence1 = storySentenceOne;
            StorySentence2 = storySentenceTwo;
            StorySentence3 = storySentenceThree;
            StorySentence4 = storySentenceFour;
            StorySentence5 = storySentenceFive;
            StorySentence6 = storySentenceSix;
            StorySentence7 = storySentenceSeven;
            StorySentence8 = storySentenceEight;
            StorySentence9 = storySentenceNine;
            StorySentence10 = storySentenceTen;
            StorySentence11 = storySentenceEleven;
            StorySentence12 = storySentenceTwelve;
            StorySentence13 = storySentenceThirteen;
            NewStoryFormat = newStoryFormat;
        }
    }
    
    /// <summary>
    /// Pairs two strings, Mode and Story; neither is checked or parsed here.
    /// </summary>
    internal class ModeSettings
    {
        public string Mode { get; private set; }
        public string Story { get; private set; }
        
        public ModeSettings(string mode, string story)
        {
            Mode = mode;
            Story = story;
        }
    }
    
    /// <summary>
    /// Despite the plural type name, each instance describes a single entry: one index and one art
    /// bundle name.
    /// </summary>
    internal class DynamicBundles
    {
        public int Index { get; private set; }
        public string ArtBundleName { get; private set; }
        public DynamicBundles(int index,string artBundleName)
        {
            Index = index;
            ArtBundleName = artBundleName;
        }
        /// <summary>
        /// Formats both fields for logging, e.g. index 3 with name forest gives Index=3,
        /// ArtBundleName=forest; a null name prints as nothing after the equals sign.
        /// </summary>
        public override string ToString()
        {
            return $"Index={Index}, ArtBundleName={ArtBundleName}";
        }
    }
}
