/*
 * Holds the configuration for a sound-deletion reading game as read-only groups of string keys and
 * a few numbers. Each group is filled once by its constructor, and nothing else assigns its
 * properties because every setter is private. NarratorVoKeys, BlurtEmoteKeys, BlurtChorusKeys,
 * CardSfxKeys, CardVoKeys and SfxKeys each hold one family of keys. DeletionGameplaySettings
 * gathers one instance of each, together with data names, level details and numeric limits, and
 * exposes them through the IGameplaySettings and IEntityComponentSettings interfaces. No code here
 * checks, formats or loads anything: each argument goes straight into its property, so callers
 * must match each constructor's parameter order.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand;
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay
{
	/// <summary>
	/// Narrator line keys. Nearly all are single strings; the exceptions are Congrats, which holds
	/// several keys in an array, and the two float delays that share a name with the "take away
	/// either the first or the last sound" line.
	/// </summary>
	internal class NarratorVoKeys
	{
		public string ToGetStartedPullTheCrank { get; private set; }
		public string PullTheCrankToPlayANewWord { get; private set; }
		public string WhichSoundDoYouNeedToTakeAwayToMakeTheWord { get; private set; }
		public string DragTheSoundThatDoesntBelongOutOfTheBox { get; private set; }
		public string Oops { get; private set; }
		public string TryAgain { get; private set; }
		public string ThoseSoundsDontMakeTheWord { get; private set; }
		public string YouveEarnedThisWordCard { get; private set; }
		/// <summary>
		/// The array reference is stored as passed in, not copied. The private setter stops the
		/// property from being replaced but does not stop the array's elements from being changed,
		/// and a null or empty array is kept as given.
		/// </summary>
		public string[] Congrats { get; private set; }
		public string YouFilledInAllTheCards { get; private set; }
		public string AndWonTheGame { get; private set; }
		public string IfYouThinkThisSound { get; private set; }
		public string DoesNotBelongInTheWord { get; private set; }
		public string TapTheCheckmarkButton { get; private set; }
		public string DragItOutOfTheBox { get; private set; }
		public string WhichSoundDoesNotBelongInTheWord { get; private set; }
		public string ThatsASillyWord { get; private set; }
		public string YouCanTakeAwayJustOneSound { get; private set; }
		public string ThisGameIsTricky { get; private set; }
		public string YouCanTakeAwayEitherTheFirstOrTheLastSound { get; private set; }
		/// <summary>
		/// Both delays are stored without any range check, so zero or negative values pass through
		/// unchanged to whatever reads them.
		/// </summary>
		public float YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne { get; private set; }
		public float YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayTwo { get; private set; }
		public string ThereItIs { get; private set; }
		public string DragTheSoundThatDoesNotBelongInTheWord { get; private set; }
		public string OutOfTheBox { get; private set; }
		public string ThatsRight { get; private set; }
		public string NowTheSoundsInTheBoxAre { get; private set; }
		public string TheseTwoSoundsTogetherMake { get; private set; }
		public string YouveEarnedYourFirstWordCard { get; private set; }
		public string FillInAllTheSlotsToPlayAllTheSoundsAndWin { get; private set; }
		public string KeepGoing { get; private set; }
		public string XCards { get; private set; }
		public string GoodTry { get; private set; }
		public string ButYouDidntWinThisTime { get; private set; }
		public string KeepPracticingYoullGetBetter { get; private set; }
		public string ToPlayAWordCrankTheSoundblaster { get; private set; }
		public string ThisTimeWereGoingToTakeASoundOut { get; private set; }
		public string ThenAddANewSoundIntoTheBox { get; private set; }
		public string IsNotASoundInTheWord { get; private set; }
		public string NowAddASoundToTheBoxToMakeTheWord { get; private set; }
		public string Yes { get; private set; }
		public string TheSoundsWeStartedWithWere { get; private set; }
		public string WhichSoundDoYouNeedToChangeToMakeTheWord { get; private set; }
		public string LetsTryAnotherOne { get; private set; }
		public string HitIt { get; private set; }
		public string IfYouThinkTheseSounds { get; private set; }
		public string MakeTheWord { get; private set; }
		public string UhOh { get; private set; }
		public string TheSoundsInTheBoxAre { get; private set; }
		public string DragOneSoundOutOfTheBox { get; private set; }
		public string HereAreTheSoundsInTheWord { get; private set; }
		public string ButThe { get; private set; }
		public string DragThisSoundOutOfTheBox { get; private set; }
		public string ToMakeThisNewWord { get; private set; }
		public string WelcomeBack { get; private set; }
		public string YouveEarnedABonusWordCard { get; private set; }
		public string EarnMoreWordCardsAsYouPlayTheGame { get; private set; }
		public string ChangeOneSoundToMakeTheWord { get; private set; }

		/// <summary>
		/// The parameter order differs from the property order in one place:
		/// whichSoundDoesNotBelongInTheWord comes before dragItOutOfTheBox here, while the
		/// properties list DragItOutOfTheBox first. Almost every parameter is a string, so two
		/// swapped arguments still compile and silently play the wrong line. Each value lands in
		/// the property that matches its parameter name, and no argument is checked for null.
		/// </summary>
		public NarratorVoKeys(string toGetStartedPullTheCrank, string pullTheCrankToPlayANewWord, string whichSoundDoYouNeedToTakeAwayToMakeTheWord,
			string dragTheSoundThatDoesntBelongOutOfTheBox, string oops, string tryAgain, string thoseSoundsDontMakeTheWord, string youveEarnedThisWordCard,
			string[] congrats, string youFilledInAllTheCards, string andWonTheGame, string ifYouThinkThisSound, string doesNotBelongInTheWord, string tapTheCheckmarkButton,
			string whichSoundDoesNotBelongInTheWord, string dragItOutOfTheBox, string thatsASillyWord, string youCanTakeAwayJustOneSound, string thisGameIsTricky,
			string youCanTakeAwayEitherTheFirstOrTheLastSound, float youCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne, float youCanTakeAwayEitherTheFirstOrTheLastSoundDelayTwo,
			string thereItIs, string dragTheSoundThatDoesNotBelongInTheWord, string outOfTheBox, string thatsRight, string nowTheSoundsInTheBoxAre, string theseTwoSoundsTogetherMake,
			string youveEarnedYourFirstWordCard, string fillInAllTheSlotsToPlayAllTheSoundsAndWin, string keepGoing, string xCards, string goodTry, string butYouDidntWinThisTime,
			string keepPracticingYoullGetBetter, string toPlayAWordCrankTheSoundblaster, string thisTimeWereGoingToTakeASoundOut, string thenAddANewSoundIntoTheBox,
			string isNotASoundInTheWord, string nowAddASoundToTheBoxToMakeTheWord, string yes, string theSoundsWeStartedWithWere, string whichSoundDoYouNeedToChangeToMakeTheWord,
			string letsTryAnotherOne, string hitIt, string ifYouThinkTheseSounds, string makeTheWord, string uhOh, string theSoundsInTheBoxAre, string dragOneSoundOutOfTheBox,
			string hereAreTheSoundsInTheWord, string butThe, string dragThisSoundOutOfTheBox, string toMakeThisNewWord, string welcomeBack, string youveEarnedABonusWordCard,
			string earnMoreWordCardsAsYouPlayTheGame, string changeOneSoundToMakeTheWord)
		{
			ToGetStartedPullTheCrank = toGetStartedPullTheCrank;
			PullTheCrankToPlayANewWord = pullTheCrankToPlayANewWord;
			WhichSoundDoYouNeedToTakeAwayToMakeTheWord = whichSoundDoYouNeedToTakeAwayToMakeTheWord;
			DragTheSoundThatDoesntBelongOutOfTheBox = dragTheSoundThatDoesntBelongOutOfTheBox;
			Oops = oops;
			TryAgain = tryAgain;
			ThoseSoundsDontMakeTheWord = thoseSoundsDontMakeTheWord;
			YouveEarnedThisWordCard = youveEarnedThisWordCard;
			Congrats = congrats;
			YouFilledInAllTheCards = youFilledInAllTheCards;
			AndWonTheGame = andWonTheGame;
			IfYouThinkThisSound = ifYouThinkThisSound;
			DoesNotBelongInTheWord = doesNotBelongInTheWord;
			TapTheCheckmarkButton = tapTheCheckmarkButton;
			WhichSoundDoesNotBelongInTheWord = whichSoundDoesNotBelongInTheWord;
			DragItOutOfTheBox = dragItOutOfTheBox;
			ThatsASillyWord = thatsASillyWord;
			YouCanTakeAwayJustOneSound = youCanTakeAwayJustOneSound;
			ThisGameIsTricky = thisGameIsTricky;
			YouCanTakeAwayEitherTheFirstOrTheLastSound = youCanTakeAwayEitherTheFirstOrTheLastSound;
			// Both delay floats are copied exactly as given; a caller that passes the two delays
			// in the opposite order gets them stored swapped.
			YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne = youCanTakeAwayEitherTheFirstOrTheLastSoundDelayOne;
			YouCanTakeAwayEitherTheFirstOrTheLastSoundDelayTwo = youCanTakeAwayEitherTheFirstOrTheLastSoundDelayTwo;
			ThereItIs = thereItIs;
			DragTheSoundThatDoesNotBelongInTheWord = dragTheSoundThatDoesNotBelongInTheWord;
			OutOfTheBox = outOfTheBox;
			ThatsRight = thatsRight;
			NowTheSoundsInTheBoxAre = nowTheSoundsInTheBoxAre;
			TheseTwoSoundsTogetherMake = theseTwoSoundsTogetherMake;
			YouveEarnedYourFirstWordCard = youveEarnedYourFirstWordCard;
			FillInAllTheSlotsToPlayAllTheSoundsAndWin = fillInAllTheSlotsToPlayAllTheSoundsAndWin;
			KeepGoing = keepGoing;
			XCards = xCards;
			GoodTry = goodTry;
			ButYouDidntWinThisTime = butYouDidntWinThisTime;
			KeepPracticingYoullGetBetter = keepPracticingYoullGetBetter;
			ToPlayAWordCrankTheSoundblaster = toPlayAWordCrankTheSoundblaster;
			ThisTimeWereGoingToTakeASoundOut = thisTimeWereGoingToTakeASoundOut;
			ThenAddANewSoundIntoTheBox = thenAddANewSoundIntoTheBox;
			IsNotASoundInTheWord = isNotASoundInTheWord;
			NowAddASoundToTheBoxToMakeTheWord = nowAddASoundToTheBoxToMakeTheWord;
			Yes = yes;
			TheSoundsWeStartedWithWere = theSoundsWeStartedWithWere;
			WhichSoundDoYouNeedToChangeToMakeTheWord = whichSoundDoYouNeedToChangeToMakeTheWord;
			LetsTryAnotherOne = letsTryAnotherOne;
			HitIt = hitIt;
			IfYouThinkTheseSounds = ifYouThinkTheseSounds;
			MakeTheWord = makeTheWord;
			UhOh = uhOh;
			TheSoundsInTheBoxAre = theSoundsInTheBoxAre;
			DragOneSoundOutOfTheBox = dragOneSoundOutOfTheBox;
			HereAreTheSoundsInTheWord = hereAreTheSoundsInTheWord;
			ButThe = butThe;
			DragThisSoundOutOfTheBox = dragThisSoundOutOfTheBox;
			ToMakeThisNewWord = toMakeThisNewWord;
			WelcomeBack = welcomeBack;
			YouveEarnedABonusWordCard = youveEarnedABonusWordCard;
			EarnMoreWordCardsAsYouPlayTheGame = earnMoreWordCardsAsYouPlayTheGame;
			ChangeOneSoundToMakeTheWord = changeOneSoundToMakeTheWord;
		}
	}

	/// <summary>
	/// Keys for short emote reactions. Wee, Wee1, Wee2 and Wee3 are separate keys stored side by
	/// side with WeeFormat, and this class does not build any of them from the format string.
	/// </summary>
	internal class BlurtEmoteKeys
	{
		public string Celebrate { get; private set; }
		public string Awww { get; private set; }
		public string Sigh { get; private set; }
		public string Gasp { get; private set; }
		public string Chuckle { get; private set; }
		public string Wee { get; private set; }
		public string Wee1 { get; private set; }
		public string Wee2 { get; private set; }
		public string Wee3 { get; private set; }
		/// <summary>
		/// This is kept as raw text with no formatting applied here, so any placeholders in it are
		/// filled by whatever reads the property.
		/// </summary>
		public string WeeFormat { get; private set; }

		public BlurtEmoteKeys(string celebrate, string awww, string sigh, string gasp, string chuckle, string wee, string wee1, string wee2, string wee3, string weeFormat)
		{
			Celebrate = celebrate;
			Awww = awww;
			Sigh = sigh;
			Gasp = gasp;
			Chuckle = chuckle;
			Wee = wee;
			Wee1 = wee1;
			Wee2 = wee2;
			Wee3 = wee3;
			WeeFormat = weeFormat;
		}
	}

	/// <summary>
	/// Two format keys kept together. The constructor takes nonsenseFormat first and wordFormat
	/// second, and because both are strings, reversing them compiles without complaint.
	/// </summary>
	internal class BlurtChorusKeys
	{
		public string NonsenseFormat { get; private set; }
		public string WordFormat { get; private set; }

		public BlurtChorusKeys(string nonsenseFormat, string wordFormat)
		{
			NonsenseFormat = nonsenseFormat;
			WordFormat = wordFormat;
		}
	}

	internal class CardSfxKeys
	{
		public string Correct { get; private set; }
		public string Wrong { get; private set; }
		/// <summary>
		/// This string and BonusSfxFormat are stored unformatted, like every other key in this
		/// file.
		/// </summary>
		public string CardSfxFormat { get; private set; }
		public string BonusSfxFormat { get; private set; }
		/// <summary>
		/// A count paired by name with BonusSfxFormat. It is not validated, so zero or a negative
		/// number is stored as given.
		/// </summary>
		public int TotalBonusSfx { get; private set; }

		public CardSfxKeys(string correct, string wrong, string cardSfxFormat, string bonusSfxFormat, int totalBonusSfx)
		{
			Correct = correct;
			Wrong = wrong;
			CardSfxFormat = cardSfxFormat;
			BonusSfxFormat = bonusSfxFormat;
			TotalBonusSfx = totalBonusSfx;
		}
	}

	/// <summary>
	/// Holds a plain card voice-over format and an emphasized one side by side. The constructor
	/// takes them in the same order as the properties.
	/// </summary>
	internal class CardVoKeys
	{
		public string CardVoFormat { get; private set; }
		public string CardVoFormatEmphasized { get; private set; }
		
		public CardVoKeys(string cardVoFormat, string cardVoFormatEmphasized)
		{
			CardVoFormat = cardVoFormat;
			CardVoFormatEmphasized = cardVoFormatEmphasized;
		}
	}

	/// <summary>
	/// General sound-effect keys. There are 21 string properties, each set once from the matching
	/// constructor argument.
	/// </summary>
	internal class SfxKeys
	{
		public string CorrectAnswerBellAlt { get; private set; }
		public string CorrectAnswerBell { get; private set; }
		public string CardPopAlt { get; private set; }
		public string CardPop { get; private set; }
		public string ExitJump { get; private set; }
		public string ExitGrabCard { get; private set; }
		public string GreenButton { get; private set; }
		public string Pickup { get; private set; }
		public string Rolling { get; private set; }
		public string Lever { get; private set; }
		public string ShuffleBlurts { get; private set; }
		public string BlurtStep { get; private set; }
		public string ExitCorrect { get; private set; }
		public string BoomboxMusic { get; private set; }
		public string DoorOpen { get; private set; }
		public string Entrance { get; private set; }
		public string ExitAww { get; private set; }
		public string WaFeedback { get; private set; }
		public string WinBlurts { get; private set; }
		public string BlurtRoll { get; private set; }
		public string BlurtsMoving { get; private set; }

		/// <summary>
		/// exitAww is the last (21st) parameter, but it is assigned between Entrance and
		/// WaFeedback. Callers must pass it at the end of the list, not where the property order
		/// suggests, or another effect's key will be stored under ExitAww.
		/// </summary>
		public SfxKeys(string correctAnswerBellAlt, string correctAnswerBell, string cardPopAlt, string cardPop, string exitJump, string exitGrabCard,
			string greenButton, string pickup, string rolling, string lever, string shuffleBlurts, string blurtStep, string exitCorrect, string boomboxMusic,
			string doorOpen, string entrance, string waFeedback, string winBlurts, string blurtRoll, string blurtsMoving, string exitAww)
		{
			CorrectAnswerBellAlt = correctAnswerBellAlt;
			CorrectAnswerBell = correctAnswerBell;
			CardPopAlt = cardPopAlt;
			CardPop = cardPop;
			ExitJump = exitJump;
			ExitGrabCard = exitGrabCard;
			GreenButton = greenButton;
			Pickup = pickup;
			Rolling = rolling;
			Lever = lever;
			ShuffleBlurts = shuffleBlurts;
			BlurtStep = blurtStep;
			ExitCorrect = exitCorrect;
			BoomboxMusic = boomboxMusic;
			DoorOpen = doorOpen;
			Entrance = entrance;
			ExitAww = exitAww;
			WaFeedback = waFeedback;
			WinBlurts = winBlurts;
			BlurtRoll = blurtRoll;
			BlurtsMoving = blurtsMoving;
		}
	}

    /// <summary>
    /// Top-level settings object. Its key groups are held by reference, so the instances passed to
    /// the constructor are the same ones the properties return.
    /// </summary>
    internal class DeletionGameplaySettings : IGameplaySettings, IEntityComponentSettings
    {
		public string GameWorldDataName { get; private set; }
		public string PhonemeBlendValuesDataName { get; private set; }
		public string LevelDataName { get; private set; }
		public string LevelName { get; private set; }
		/// <summary>
		/// The array reference is stored without copying; its contents can still change after
		/// construction even though the property cannot be reassigned.
		/// </summary>
		public string[] SoundBankKeys { get; private set; }
		public string CardSpritesDictionaryName { get; private set; }
		public NarratorVoKeys NarratorVoKeys { get; private set; }
		public BlurtEmoteKeys BlurtEmoteKeys { get; private set; }
		public BlurtChorusKeys BlurtChorusKeys { get; private set; }
		public CardSfxKeys CardSfxKeys { get; private set; }
		public CardVoKeys CardVoKeys { get; private set; }
		public SfxKeys SfxKeys { get; private set; }
		public string HelpingHandViewPath { get; private set; }
		/// <summary>
		/// Passed in separately from HelpingHandViewPath; nothing here derives one from the other
		/// or checks that they agree.
		/// </summary>
		public HelpingHandViewData HelpingHandViewData { get; private set; }
		/// <summary>
		/// Stored by reference like SoundBankKeys; a null or empty array is kept exactly as passed.
		/// </summary>
		public string[] ColorsBlacklist { get; private set; }
		/// <summary>
		/// An integer taken as given, with no lower or upper bound enforced here.
		/// </summary>
		public int CardPassThreshold { get; private set; }
		public string CoreGameCoroutineTag { get; private set; }
		/// <summary>
		/// Also unchecked, so zero or a negative slot count reaches any code that reads it.
		/// </summary>
		public int TotalSlots { get; private set; }

        /// <summary>
        /// The parameter order differs from the property order. levelDataName comes before
        /// phonemeBlendValuesDataName, and levelName sits near the end after colorsBlacklist.
        /// Several leading parameters are plain strings, so mixing up gameWorldDataName,
        /// levelDataName and phonemeBlendValuesDataName still compiles and stores each name under
        /// the wrong property.
        /// </summary>
        public DeletionGameplaySettings(string gameWorldDataName, string levelDataName, string phonemeBlendValuesDataName, string[] soundBankKeys, string cardSpritesDictionaryName,
			NarratorVoKeys narratorVoKeys, BlurtEmoteKeys blurtEmoteKeys, BlurtChorusKeys blurtChorusKeys, CardSfxKeys cardSfxKeys,
			CardVoKeys cardVoKeys, SfxKeys sfxKeys, string helpingHandViewPath, HelpingHandViewData helpingHandViewData, string[] colorsBlacklist,
			string levelName, int cardPassThreshold, string coreGameCoroutineTag, int totalSlots)
        {
			GameWorldDataName = gameWorldDataName;
			LevelDataName = levelDataName;
			PhonemeBlendValuesDataName = phonemeBlendValuesDataName;
			SoundBankKeys = soundBankKeys;
			CardSpritesDictionaryName = cardSpritesDictionaryName;
			NarratorVoKeys = narratorVoKeys;
			BlurtEmoteKeys = blurtEmoteKeys;
			BlurtChorusKeys = blurtChorusKeys;
			CardSfxKeys = cardSfxKeys;
			CardVoKeys = cardVoKeys;
			HelpingHandViewPath = helpingHandViewPath;
			HelpingHandViewData = helpingHandViewData;
			ColorsBlacklist = colorsBlacklist;
			LevelName = levelName;
			CardPassThreshold = cardPassThreshold;
			CoreGameCoroutineTag = coreGameCoroutineTag;
			TotalSlots = totalSlots;
			// SfxKeys is assigned last, out of parameter order. Each assignment is independent, so
			// their order has no effect on the result.
			SfxKeys = sfxKeys;
		}
    }
}
