/*
 * Wraps the dog view in a controller that mostly forwards calls and properties to the view and
 * keeps only two flags of its own. In OnReady it builds a clickable for the view's submit button
 * through the injected factory and listens for its clicks. A click is passed on through
 * ButtonClicked, after a push animation, only when both IsEnabled and the flag set by
 * SetButtonEnabled are true. Move marks the view as walking while the move runs. The enum and
 * interfaces above define the expressions and the controller and view contracts, which share most
 * of their members.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Dogs
{
    /// <summary>
    /// Values handed through PlayExpression to the view, which returns a promise for the
    /// expression.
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
    /// Mirrors most of IDogView, but exposes the view's divider flag as AreDividersShown, the
    /// button as SubmitButtonPosition, and adds IsEnabled, ButtonClicked and SetButtonEnabled.
    /// </summary>
    internal interface IDogController : IController<IDogModel, IDogView>
    {
        bool IsEnabled { get; set; }
        bool IsSeekBarRevealed { get; set; }
        bool AreDividersShown { get; set; }
        GameObject[] BlurtGoalGameObjects { get; }
        Transform BoneGoalTransform { get; }
        Transform CardContainerTransform { get; }
        Vector3 SubmitButtonPosition { get; }
        event ClickableEventHandler ButtonClicked;
        IPromise PlayExpression(DogExpression expression);
        void SetButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true);
        void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false);
        void SpawnCard();
        void PlayCardAnimation();
        void UpdateCardState(Cards.CardState newCardState);
        IPromise PlaySeekBar(string word, bool isDirectionForward);
        IPromise Move(Vector3 fromPosition, Vector3 toPosition, float duration);
        IPromise MakeBlurtsLeave(int randomExhaustiveExitVersion);
        Vector3[] GetEatWayPoints();
    }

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

    /// <summary>
    /// Controller over the dog view: forwards to the view and raises ButtonClicked when the submit
    /// button is clicked while both the dog and the button are enabled.
    /// </summary>
    internal class DogController : Controller<IDogModel, IDogView>, IDogController
    {
        /// <summary>
        /// Only read in OnReady, so it must be injected before OnReady runs.
        /// </summary>
        [Inject]
        private IClickableFactory _clickableFactory;

        /// <summary>
        /// Created in OnReady and null until then, so no clicks reach OnButtonClicked before that
        /// call.
        /// </summary>
        private IClickableController _buttonClickable;
        /// <summary>
        /// Starts false, so clicks are ignored until SetButtonEnabled(true) is called.
        /// </summary>
        private bool _isButtonEnabled;

        /// <summary>
        /// The second gate for clicks; it defaults to false, so the owner must set it true as well
        /// as enabling the button.
        /// </summary>
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Reads and writes the view directly; the controller keeps no copy, so the getter returns
        /// whatever the view holds.
        /// </summary>
        public bool IsSeekBarRevealed { get => View.IsSeekBarRevealed; set => View.IsSeekBarRevealed = value; }
        public bool AreDividersShown { get => View.AreElkoninBoxDividersIn; set => View.AreElkoninBoxDividersIn = value; }
        public GameObject[] BlurtGoalGameObjects => View.BlurtGoalGameObjects;
        public Transform BoneGoalTransform => View.BoneGoalTransform;
        public Transform CardContainerTransform => View.CardContainerTransform;
        /// <summary>
        /// Read from the button's transform on each access, so it follows the button if the button
        /// moves.
        /// </summary>
        public Vector3 SubmitButtonPosition => View.SubmitButtonGo.transform.position;

        public event ClickableEventHandler ButtonClicked;

        public DogController()
        {
            // An empty handler lets OnButtonClicked raise the event with no null check; without
            // it, raising with no subscribers would throw a NullReferenceException.
            ButtonClicked = delegate { };
        }

        public override void OnReady()
        {
            base.OnReady();

            _buttonClickable = _clickableFactory.CreateDefault(View.SubmitButtonGo);
            // Subscribed here once; calling OnReady again would build a second clickable with its
            // own subscription.
            _buttonClickable.ButtonClicked += OnButtonClicked;
        }

        public IPromise PlayExpression(DogExpression expression) => View.PlayExpression(expression);

        public void SetButtonEnabled(bool toEnable, bool alsoUpdateButtonView = true)
        {
            // With alsoUpdateButtonView false only the logical flag changes.
            _isButtonEnabled = toEnable;
            // Example: SetButtonEnabled(false, false) after SetButtonEnabled(true) leaves the
            // button looking enabled while OnButtonClicked drops its clicks.
            if (alsoUpdateButtonView)
            {
                View.IsButtonEnabled = toEnable;
            }
        }

        public void PlayButtonAttractVfx(bool toPlay, bool stayLooping = false) => View.PlayButtonAttractVfx(toPlay, stayLooping);
        public void SpawnCard() => View.SpawnCard();
        public void PlayCardAnimation() => View.PlayCardAnimation();
        public void UpdateCardState(CardState newCardState) => View.UpdateCardState(newCardState);
        public IPromise PlaySeekBar(string word, bool isDirectionForward) => View.PlaySeekBar(word, isDirectionForward);
        public IPromise MakeBlurtsLeave(int randomExhaustiveExitVersion) => View.MakeBlurtsLeave(randomExhaustiveExitVersion);
        public Vector3[] GetEatWayPoints() => View.GetEatWayPoints();

        public IPromise Move(Vector3 fromPosition, Vector3 toPosition, float duration)
        {
            // The dog walks for as long as the move lasts.
            View.IsWalking = true;
            // IsWalking is cleared in a Then continuation, and that chained promise is returned,
            // so callers continue only after the flag is reset.
            return View.Move(fromPosition, toPosition, duration).Then(() => View.IsWalking = false);
        }

        private void OnButtonClicked(object sender, ClickableEventArgs args)
        {
            // Both flags must be true; if either is false the click is dropped with no animation
            // and no event.
            if (!IsEnabled || !_isButtonEnabled)
            {
                return;
            }

            View.PlayButtonPush();
            // The sender is this controller, not the clickable, and the clickable's event args are
            // passed on unchanged.
            ButtonClicked(this, args);
        }
    }
}
