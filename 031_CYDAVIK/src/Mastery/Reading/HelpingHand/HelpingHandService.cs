/*
 * Owns the single helping-hand instance that other code drives. Initialize builds the hand once.
 * It loads and instantiates a prefab, creates an MVC controller rooted on the copy, and hands the
 * controller the copy's animation and shadow components. Later calls resolve at once while a
 * controller exists. Every other method forwards to that controller; the show and tween methods
 * also set IsVisible, which Hide clears. Apart from Dispose, Pause and Resume, methods use the
 * controller without a null check, so Initialize must run first.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    public class HelpingHandService : IHelpingHandService
    {
        // Injected
        [Inject] private ILogService _logService;
        [Inject] private IUnityMvcRequestFactory _unityMvcRequestFactory;
        [Inject] private IMvcFactory _mvcFactory;

        // Private
        private IHelpingHandController _controller;

        // Public
        public bool IsVisible { get; set; }

        #region Public

        public IPromise Initialize()
        {
            // A second call returns an already resolved promise instead of building a second hand.
            if (_controller != null) return Promise.Resolved();

            // Create Helping Hand GameObject
            return CreateHelpingHand();
        }

        /// <summary>
        /// The work is synchronous, so the promise is already resolved when this returns.
        /// </summary>
        private IPromise CreateHelpingHand()
        {
            _logService.Info("Creating HelpingHand...");

            SetupHelpingHandFromResources();

            return Promise.Resolved();
        }

        private void SetupHelpingHandFromResources()
        {
            // Instantiate prefab
            var go = Resources.Load<GameObject>("HelpingHand_Prefab");

            // The scene copy replaces the asset reference here, so the components below are read
            // from the copy and not from the prefab asset.
            go = Object.Instantiate(go);

            // create controller
            var request = _unityMvcRequestFactory.Create().WithRootGameObject(go);
            // The request roots the controller's view on the new object's hierarchy.
            _controller = _mvcFactory.Create<IHelpingHandController, IHelpingHandView>(request);

            // GetComponent searches only the root object of the copy, not its children.
            _controller.SetupAnimationManager(go.GetComponent<HelpingHandAnimationManager>());
            _controller.SetupShadowManager(go.GetComponent<HelpingHandShadow>());

            // Starts the hand at the view's default point offset.
            ResetPointOffset();
        }

        public void SetPointOffset(Vector3 offset)
        {
            _controller.SetPointOffset(offset);
        }

        public void ResetPointOffset()
        {
            _controller.ResetPointOffset();
        }

        public void OverrideRotation(float degreesAroundZ)
        {
            _controller.OverrideRotation(degreesAroundZ);
        }

        public void ResetRotation()
        {
            _controller.ResetRotation();
        }

        public void SetScaleOffset(Vector3 scale)
        {
            _controller.SetScaleOffset(scale);
        }

        public void ResetScaleOffset()
        {
            _controller.ResetScaleOffset();
        }

        public IPromise Show(bool continuePulsing = false)
        {
            // IsVisible is set before the view's promise settles, so it records what was requested
            // rather than what is on screen.
            IsVisible = true;
            return _controller.Show(continuePulsing);
        }

        public IPromise Show(Vector3 worldPoint, bool continuePulsing = false)
        {
            IsVisible = true;
            return _controller.Show(worldPoint, continuePulsing);
        }
        
        public IPromise Hide()
        {
            IsVisible = false;
            return _controller.Hide();
        }

        /// <summary>
        /// Tweening counts as showing, so IsVisible becomes true even if the hand was hidden
        /// before.
        /// </summary>
        public IPromise TweenTo(Vector3 toWorldPoint, float duration, bool isLooping = false)
        {
            IsVisible = true;
            return _controller.TweenTo(toWorldPoint, duration, isLooping);
        }

        public IPromise TweenFromTo(Vector3 fromWorldPoint, Vector3 toWorldPoint, float duration, bool isLooping = false, bool continuePulsing = true)
        {
            IsVisible = true;
            return _controller.TweenFromTo(fromWorldPoint, toWorldPoint, duration, isLooping, continuePulsing);
        }

        public IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping = false)
        {
            IsVisible = true;
            return _controller.TweenMultiplePoints(pointList, duration, isLooping);
        }

        /// <summary>
        /// Clears offset, rotation and scale, then stops movement. It hides last through Hide so
        /// that IsVisible also becomes false.
        /// </summary>
        public void Reset()
        {
            _controller.ResetPointOffset();
            _controller.ResetRotation();
            _controller.ResetScaleOffset();
            _controller.StopAllMovement();
            Hide();
        }

        public void Dispose()
        {
            // Dispose clears _controller, so a later Initialize builds a new hand.
            if (_controller != null && _controller.View != null)
            {
                // Only the view is disposed. The controller is then released by clearing the
                // field.
                _controller.View.Dispose();
            }
            _controller = null;
        }

        public void Pause()
        {
            // Before Initialize or after Dispose, Pause and Resume do nothing.
            if (_controller != null)
            {
                _controller.Pause();
            }
        }

        public void Resume()
        {
            if (_controller != null)
            {
                _controller.Resume();
            }
        }

        #endregion
    }
}
