/*
 * Drives an Animator-based host character that reacts to correct and wrong answers and fills quiet
 * periods with idle breaks. Initialize adds a completion event to every clip, plays an intro
 * sound, and starts an idle timer if the controller has idle-break clips. A reaction sets an
 * Animator trigger, waits until a non-idle clip takes over, then waits for that clip's completion
 * event to clear the playing flag, which starts a new idle timer. Each reaction family is shuffled
 * once on first use and then cycled in that order.
 */
using Zenject;
using System;
using System.Linq;
using System.Text.RegularExpressions;

using UnityEngine;

using Cysharp.Threading.Tasks;

using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesCharacters.API.Interfaces;
using CYDAVIK.TemplatesCharacters.API.FeedbackEvents;


namespace CYDAVIK.TemplatesCharacters.HostProps.SpaceHost
{
    public class ShapeyHostReactiveGameProp : MonoBehaviour, IReactiveGameProp
    {
        /// <summary>
        /// Member names double as Animator trigger names, since PlayHostAnimation passes ToString()
        /// to SetTrigger.
        /// </summary>
        private enum HostAnimations
        {
            Idle, IdleBreak1, IdleBreak2, IdleBreak3,
            CA1, CA2, CA3, WA1, WA2, WA3,
            Celebrate
        }

        [Inject] protected readonly ITemplatesAudioService _templatesAudioService;

        private Animator _hostAnimator;

        /// <summary>
        /// Shuffled copies of the pools below, built lazily and null until first use.
        /// </summary>
        private HostAnimations[] _correctAnswerAnimations;
        private HostAnimations[] _wrongAnswerAnimations;
        private HostAnimations[] _idleAnimations;

        private HostAnimations[] _correctAnimationPool = { HostAnimations.CA1, HostAnimations.CA2, HostAnimations.CA3 };
        private HostAnimations[] _incorrectAnimationPool = { HostAnimations.WA1, HostAnimations.WA2, HostAnimations.WA3 };
        private HostAnimations[] _idleAnimationPool = { HostAnimations.IdleBreak1, HostAnimations.IdleBreak2, HostAnimations.IdleBreak3 };

        /// <summary>
        /// Per-family play counters taken modulo the array length: with 3 clips, the 4th correct
        /// answer reuses index 0.
        /// </summary>
        private int _correctAnswerIt;
        private int _wrongAnswerIt;
        private int _idleIt;

        /// <summary>
        /// Set when a reaction starts and cleared by OnAnimationComplete; the idle timer and
        /// PlayHostAnimation both poll it.
        /// </summary>
        private bool _isAnimationPlaying = false;
        private string _currentAnimationName = "";
        private bool _hasMultipleIdles = false;
        /// <summary>
        /// Lets a pending idle timer stop waiting once Destroy runs.
        /// </summary>
        private bool _destroyed = false;

        public async UniTask Initialize()
        {
            // Requires an Animator on the same GameObject.
            _hostAnimator = GetComponent<Animator>();

            foreach (AnimationClip clip in _hostAnimator.runtimeAnimatorController.animationClips)
            {
                AnimationEvent end = new AnimationEvent();
                // The event fires before the clip ends: at 95% for clips under 2 s (1.2 s gives
                // 1.14 s), otherwise 1 s early (3 s gives 2 s).
                end.time = clip.length < 2f ? clip.length * 0.95f : clip.length - 1f;
                end.functionName = "OnAnimationComplete";
                // The clip name comes back to OnAnimationComplete so it can match the current
                // clip.
                end.stringParameter = clip.name;
                // If an IdleBreak1 clip exists, idle-break cycling and the idle timer are switched
                // on.
                if (clip.name.Contains("IdleBreak1"))
                {
                    _hasMultipleIdles = true;
                }
                clip.AddEvent(end);
            }
            // The intro sound plays to the end before any idle timer starts.
            await _templatesAudioService.PlayAudioUntilDone("TemplatesCharacters_Space_Host_Intro_Sfx");

            if (_hasMultipleIdles)
            {
                // Not awaited, so the timer runs in the background and Initialize returns.
                FireIdleTimer();
            }
        }
        /// <summary>
        /// Any value other than CorrectAnswer or WrongAnswer, Idle included, only logs a warning.
        /// </summary>
        public async UniTask PlayReactionToFeedbackEvent(ReactiveGamePropFeedbackEvent feedbackEventEnum)
        {
            switch (feedbackEventEnum)
            {
                case ReactiveGamePropFeedbackEvent.CorrectAnswer:
                    await PlayCorrectAnswerFeedback();
                    break;

                case ReactiveGamePropFeedbackEvent.WrongAnswer:
                    await PlayWrongAnswerFeedback();
                    break;

                default:
                    Debug.LogWarning("Unknown ReactiveGamePropFeedbackEvent detected: " + feedbackEventEnum.ToString());
                    break;
            }
        }
        private async UniTask PlayCorrectAnswerFeedback()
        {
            if (_correctAnswerAnimations == null)
            {
                _correctAnswerAnimations = RandomizeAnimations(_correctAnimationPool);
            }
            HostAnimations animationToPlay = _correctAnswerAnimations[_correctAnswerIt % _correctAnswerAnimations.Length];

            await PlayHostAnimation(animationToPlay);
            // The counter advances only after the reaction has finished.
            _correctAnswerIt++;
        }
        private async UniTask PlayWrongAnswerFeedback()
        {
            if (_wrongAnswerAnimations == null)
            {
                _wrongAnswerAnimations = RandomizeAnimations(_incorrectAnimationPool);
            }
            HostAnimations animationToPlay = _wrongAnswerAnimations[_wrongAnswerIt % _wrongAnswerAnimations.Length];

            await PlayHostAnimation(animationToPlay);
            _wrongAnswerIt++;
        }
        private async UniTask PlayIdleAnimation()
        {
            if (_hasMultipleIdles)
            {
                if (_idleAnimations == null)
                {
                    _idleAnimations = RandomizeAnimations(_idleAnimationPool);
                }
                HostAnimations animationToPlay = _idleAnimations[_idleIt % _idleAnimations.Length];
                // Unlike the reaction counters, this one advances before the animation plays.
                _idleIt++;

                await PlayHostAnimation(animationToPlay);
            }
            else
            {
                await PlayHostAnimation(HostAnimations.Idle);
            }
        }
        public void Destroy()
        {
            // The flag is set before destruction so that a pending FireIdleTimer wait completes.
            _destroyed = true;
            GameObject.Destroy(gameObject);
        }
        /// <summary>
        /// Called by the animation events added in Initialize. An event from a clip other than the
        /// current one is ignored.
        /// </summary>
        public void OnAnimationComplete(string name)
        {
            if (_currentAnimationName == name)
            {
                _isAnimationPlaying = false;
                _currentAnimationName = "";

                // After a reaction clip ends, the idle countdown restarts. Idle-break clips skip
                // this here because the idle branch of PlayHostAnimation already awaits a new
                // timer.
                if (!name.Contains("Idle"))
                {
                    FireIdleTimer();
                }
            }
        }

        #region Private methods
        private HostAnimations[] RandomizeAnimations(HostAnimations[] animations)
        {
            // Ordering by random keys gives a shuffle; a new Random is created on each call.
            System.Random random = new System.Random();
            return animations.OrderBy(x => random.Next()).ToArray();
        }
        /// <summary>
        /// Waits up to 15 s, ending sooner if a reaction starts or the prop is destroyed, and plays
        /// the next idle only while no reaction is playing.
        /// </summary>
        private async UniTask FireIdleTimer()
        {
            UniTask timeout = UniTask.Delay(15 * 1000);
            UniTask animationPlayed = UniTask.WaitUntil(() => _isAnimationPlaying);
            UniTask destroyed = UniTask.WaitUntil(() => _destroyed);

            await UniTask.WhenAny(timeout, animationPlayed, destroyed);
            if (!_isAnimationPlaying)
            {
                await PlayIdleAnimation();
            }
        }
        private async UniTask PlayHostAnimation(HostAnimations animation)
        {
            if (_hostAnimator != null)
            {
                // Only IdleBreak1 to IdleBreak3 take the non-blocking branch; every other value,
                // Idle and Celebrate included, is handled as a blocking reaction.
                if (!_idleAnimationPool.Contains(animation))
                {
                    _isAnimationPlaying = true;

                    // Records which clip layer 0 shows before the trigger, so the change can be
                    // detected.
                    string prevClipName = _hostAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name;
                    _hostAnimator.SetTrigger(animation.ToString());

                    Regex regEx = new Regex("idle", RegexOptions.IgnoreCase);
                    // Waits for a different clip on layer 0 whose name has no "idle" in any case,
                    // so that passing through an idle clip is not taken for the reaction.
                    await UniTask.WaitUntil(() => _hostAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name != prevClipName && !regEx.IsMatch(_hostAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name));
                    // OnAnimationComplete must receive this name to clear the playing flag.
                    _currentAnimationName = _hostAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.name;

                    // Blocks until the completion event, so callers await the whole reaction.
                    await UniTask.WaitUntil(() => !_isAnimationPlaying);
                }
                else if (_hasMultipleIdles)
                {
                    _hostAnimator.SetTrigger(animation.ToString());
                    _isAnimationPlaying = false;
                    // Chaining a new timer here repeats idle breaks about every 15 s while nothing
                    // else plays.
                    await FireIdleTimer();
                }
            }
        }
        #endregion
    }
}
