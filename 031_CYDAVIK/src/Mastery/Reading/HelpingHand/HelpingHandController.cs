/*
 * Forwards helping-hand commands to its view. Each method passes its arguments straight to the
 * View from the Controller base type and returns the view's promise unchanged, so all positioning,
 * tweening and animation work happens in the view. HelpingHandService calls the two Setup methods
 * right after creating the controller. As a result the view holds its animation and shadow
 * components before any show or tween request arrives.
 */
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    public class HelpingHandController : Controller<IHelpingHandView>, IHelpingHandController
    {
        public void SetupAnimationManager(HelpingHandAnimationManager animationManager)
        {
            // This writes into view state, so calling it again replaces the animation manager the
            // view uses.
            View.AnimationManager = animationManager;
        }

        public void SetupShadowManager(HelpingHandShadow shadowManager)
        {
            View.ShadowManager = shadowManager;
        }

        public void SetPointOffset(Vector3 offset)
        {
            View.SetPointOffset(offset);
        }

        public void ResetPointOffset()
        {
            View.ResetPointOffset();
        }

        public void OverrideRotation(float degreesAroundZ)
        {
            View.OverrideRotation(degreesAroundZ);
        }

        public void ResetRotation()
        {
            View.ResetRotation();
        }

        public void SetScaleOffset(Vector3 scale)
        {
            View.SetScaleOffset(scale);
        }

        public void ResetScaleOffset()
        {
            View.ResetScaleOffset();
        }

        /// <summary>
        /// The promise comes straight from the view, so the view decides when it settles.
        /// </summary>
        public IPromise Show(bool continuePulsing = false)
        {
            return View.Show(continuePulsing);
        }

        public IPromise Show(Vector3 screenPoint, bool continuePulsing = false)
        {
            // The point is passed to the view unchanged, with no conversion here.
            return View.Show(screenPoint, continuePulsing);
        }

        public IPromise Hide()
        {
            return View.Hide();
        }

        public IPromise TweenTo(Vector3 toScreenPoint, float duration, bool isLooping = false)
        {
            return View.TweenTo(toScreenPoint, duration, isLooping);
        }

        /// <summary>
        /// Pulsing defaults to true here, while both Show overloads default it to false.
        /// </summary>
        public IPromise TweenFromTo(Vector3 fromScreenPoint, Vector3 toScreenPoint, float duration, bool isLooping = false, bool contineuPulsing = true)
        {
            return View.TweenFromTo(fromScreenPoint, toScreenPoint, duration, isLooping, contineuPulsing);
        }

        /// <summary>
        /// The list goes to the view as is, with no copy and no check for an empty or short list.
        /// </summary>
        public IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping = false)
        {
            return View.TweenMultiplePoints(pointList, duration, isLooping);
        }

        /// <summary>
        /// Movement is stopped through the view. The offsets, rotation and scale set earlier are
        /// left as they are.
        /// </summary>
        public void StopAllMovement()
        {
            View.StopAllMovement();
        }

        /// <summary>
        /// Pausing goes through the view, which decides what stops.
        /// </summary>
        public void Pause()
        {
            View.Pause();
        }

        public void Resume()
        {
            View.Resume();
        }
    }
}
