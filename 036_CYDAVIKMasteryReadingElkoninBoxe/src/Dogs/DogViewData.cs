/*
 * Holds the names and paths that DogView needs: child paths it resolves under the dog's Transform,
 * and Animator parameter names it passes to SetBool, SetTrigger and SetFloat. Everything is set
 * once through the constructor and is read-only after that.
 */
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs
{
    internal class DogViewData
    {
		/// <summary>
		/// DogView.OnReady turns these paths into child references. The two arrays are stored as
		/// given and are not copied, so later changes to the caller's arrays show through.
		/// </summary>
		public string CardContainerPath { get; private set; }
		public string[] BlurtGoalPositionPaths { get; private set; }
		public string BoneGoalHitboxPath { get; private set; }
		public string[] BoneEatWayPointPaths { get; private set; }
		public string SubmitButtonPath { get; private set; }
		public string SubmitButtonGlowPath { get; private set; }
		/// <summary>
		/// This float parameter is used by PlaySeekBar for the word's blend value and by
		/// MakeBlurtsLeave for the exit version.
		/// </summary>
		public string VersionParam { get; private set; }
		/// <summary>
		/// Names ending in Flag are animator bools set with SetBool. Names ending in Trigger are
		/// passed to SetTrigger.
		/// </summary>
		public string IsWalkingFlag { get; private set; }
		public string CorrectAnswerTrigger { get; private set; }
		public string WrongAnswerTrigger { get; private set; }
		public string BlinkTrigger { get; private set; }
		/// <summary>
		/// Key and Value are the two bounds of the random delay between blinks. The delay goes
		/// straight to WaitForSeconds, so it is in seconds.
		/// </summary>
		public KeyValuePair<float, float> BlinkDelayRange { get; private set; }
		public string BarkTrigger { get; private set; }
		public string IsButtonEnabledFlag { get; private set; }
		public string ButtonPushTrigger { get; private set; }
		public string IsDividerInFlag { get; private set; }
		public string IsSeekBarOpenFlag { get; private set; }
		public string SeekBarPlayTrigger { get; private set; }
		public string SeekBarReturnTrigger { get; private set; }
		public string CardCorrectAnswerTrigger { get; private set; }
		/// <summary>
		/// The card triggers fill DogView's card state transition table. CardPopInTrigger serves
		/// two transitions and SpawnCardTrigger serves one as well as SpawnCard.
		/// </summary>
		public string CardPopOutTrigger { get; private set; }
		public string CardPopInTrigger { get; private set; }
		public string CardRevealWordTrigger { get; private set; }
		public string CardHideWordTrigger { get; private set; }
		/// <summary>
		/// DogView also reads this flag back with GetBool to decide whether Chomp first runs
		/// ReleaseJaw.
		/// </summary>
		public string ShouldKeepJawOpenFlag { get; private set; }
		public string ChompTrigger { get; private set; }
		public string RaiseEarsTrigger { get; private set; }
		public string SpawnCardTrigger { get; private set; }
		public string CardExitTrigger { get; private set; }
		public string SpinEarsTrigger { get; private set; }
		public string DropEarsTrigger { get; private set; }
		public string WhimperSadTrigger { get; private set; }
		public string ChompVfxPath { get; private set; }
		public string CelebrationTrigger { get; private set; }
		public string BlurtsExitTrigger { get; private set; }
		public string CardTapTrigger { get; private set; }

		/// <summary>
		/// The arguments are positional and almost all are strings, so swapping two of them still
		/// compiles. The mistake only shows at runtime as a wrong animation or a child that is not
		/// found, so keep each call in this parameter order.
		/// </summary>
		public DogViewData(string cardContainerPath, string[] blurtGoalPositionPaths, string boneGoalHitboxPath, string[] boneEatWayPointPaths, string submitButtonPath, string submitButtonGlowPath, string versionParam, string isWalkingFlag,
			string correctAnswerTrigger, string wrongAnswerTrigger, string blinkTrigger, KeyValuePair<float, float> blinkDelayRange, string barkTrigger, string isButtonEnabledFlag, string buttonPushTrigger, string isDividerInFlag,
			string isSeekBarOpenFlag, string seekBarPlayTrigger, string seekBarReturnTrigger, string cardCorrectAnswerTrigger, string cardPopOutTrigger, string cardPopInTrigger, string cardRevealWordTrigger, string cardHideWordTrigger,
			string shouldKeepJawOpenFlag, string chompTrigger, string raiseEarsTrigger, string spawnCardTrigger, string cardExitTrigger, string spinEarsTrigger, string dropEarsTrigger, string whimperSadTrigger, string chompVfxPath,
			string celebrationTrigger, string blurtsExitTrigger, string cardTapTrigger)
        {
			// Every value is stored as given with no checks, so a null or empty name reaches the
			// Animator or the path lookup unchanged.
			CardContainerPath = cardContainerPath;
			BlurtGoalPositionPaths = blurtGoalPositionPaths;
			BoneGoalHitboxPath = boneGoalHitboxPath;
			BoneEatWayPointPaths = boneEatWayPointPaths;
			SubmitButtonPath = submitButtonPath;
			SubmitButtonGlowPath = submitButtonGlowPath;
			VersionParam = versionParam;
			IsWalkingFlag = isWalkingFlag;
			CorrectAnswerTrigger = correctAnswerTrigger;
			WrongAnswerTrigger = wrongAnswerTrigger;
			BlinkTrigger = blinkTrigger;
			BlinkDelayRange = blinkDelayRange;
			BarkTrigger = barkTrigger;
			IsButtonEnabledFlag = isButtonEnabledFlag;
			ButtonPushTrigger = buttonPushTrigger;
			IsDividerInFlag = isDividerInFlag;
			IsSeekBarOpenFlag = isSeekBarOpenFlag;
			SeekBarPlayTrigger = seekBarPlayTrigger;
			SeekBarReturnTrigger = seekBarReturnTrigger;
			CardCorrectAnswerTrigger = cardCorrectAnswerTrigger;
			CardPopOutTrigger = cardPopOutTrigger;
			CardPopInTrigger = cardPopInTrigger;
			CardRevealWordTrigger = cardRevealWordTrigger;
			CardHideWordTrigger = cardHideWordTrigger;
			ShouldKeepJawOpenFlag = shouldKeepJawOpenFlag;
			ChompTrigger = chompTrigger;
			RaiseEarsTrigger = raiseEarsTrigger;
			SpawnCardTrigger = spawnCardTrigger;
			CardExitTrigger = cardExitTrigger;
			SpinEarsTrigger = spinEarsTrigger;
			DropEarsTrigger = dropEarsTrigger;
			WhimperSadTrigger = whimperSadTrigger;
			ChompVfxPath = chompVfxPath;
			CelebrationTrigger = celebrationTrigger;
			BlurtsExitTrigger = blurtsExitTrigger;
			CardTapTrigger = cardTapTrigger;
        }
    }
}
