using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs
{
    /// <summary>
    /// Dog expressions the controller can request; each play call returns a promise for sequencing.
    /// </summary>
    internal enum DogExpression
    {
        Bark,
        ReleaseJaw,
        Chomp,
        RaiseEars,
        SpinEars,
        DropEars,
        WhimperSad,
        Celebration,
        BlurtsExit
    }
    
    internal interface IDogModel
    {
        DogViewData ViewData { get; }
    }

    /// <summary>
    /// Controller over the dog view; most members forward to the view of the same name.
    /// </summary>
    internal interface IDogController : IController<IDogModel, IDogView>
    {
        /// <summary>
        /// Gates dog input as a whole, separate from the submit button's own enabled state.
        /// </summary>
        bool IsEnabled { get; set; }
        bool IsSeekBarRevealed { get; set; }
        /// <summary>
        /// Exposed here as dividers shown, on the view as Elkonin box dividers in.
        /// </summary>
        bool AreDividersShown { get; set; }
        GameObject[] BlurtGoalGameObjects { get; }
        Transform BoneGoalTransform { get; }
        Transform CardContainerTransform { get; }
        Vector3 SubmitButtonPosition { get; }
        event ClickableEventHandler ButtonClicked;
        IPromise PlayExpression(DogExpression expression);
        /// <summary>
        /// Pass false for the second argument to change the enabled state without refreshing the
        /// button's look.
        /// </summary>
        void SetButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true);
        /// <summary>
        /// With stayLooping true the attract effect keeps repeating instead of playing once.
        /// </summary>
        void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false);
        void SpawnCard();
        void PlayCardAnimation();
        void UpdateCardState(Cards.CardState newCardState);
        IPromise PlaySeekBar(string word, bool isDirectionForward);
        IPromise Move(Vector3 fromPosition, Vector3 toPosition, float duration);
        /// <summary>
        /// The int picks which exit version the blurts play as they leave.
        /// </summary>
        IPromise MakeBlurtsLeave(int randomExhaustiveExitVersion);
        /// <summary>
        /// Points a bone follows on its way to being eaten.
        /// </summary>
        Vector3[] GetEatWayPoints();
    }

    /// <summary>
    /// View side of the dog; holds the scene transforms the controller exposes.
    /// </summary>
    internal interface IDogView : IView<IDogModel>
    {
        bool IsWalking { get; set; }
        bool IsBlinking { get; set; }
        bool AreElkoninBoxDividersIn { get; set; }
        bool IsSeekBarRevealed { get; set; }
        bool IsButtonEnabled { get; set; }
        Transform Transform { get; }
        GameObject[] BlurtGoalGameObjects { get; }
        Transform BoneGoalTransform { get; }
        Transform CardContainerTransform { get; }
        GameObject SubmitButtonGo { get; }
        void PlayButtonPush();
        IPromise PlayExpression(DogExpression expression);
        IPromise PlaySeekBar(string word, bool isDirectionForward);
        void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false);
        void SpawnCard();
        void PlayCardAnimation();
        void UpdateCardState(Cards.CardState newCardState);
        IPromise Move(Vector3 fromPosition, Vector3 toPosition, float duration);
        IPromise MakeBlurtsLeave(int randomExhaustiveExitVersion);
        Vector3[] GetEatWayPoints();
    }
}
