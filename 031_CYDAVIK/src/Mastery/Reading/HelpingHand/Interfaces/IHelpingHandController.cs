/*
 * Controller for the on-screen helping hand over an IHelpingHandView. Animation and shadow
 * managers are set up first, then point, rotation and scale offsets can be set and reset. Show,
 * Hide and the tween methods return promises, while StopAllMovement, Pause and Resume control
 * motion in progress.
 */
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand.Interfaces
{
    public interface IHelpingHandController : IController<IHelpingHandView>
    {
        void SetupAnimationManager(HelpingHandAnimationManager animationManager);
        void SetupShadowManager(HelpingHandShadow shadowManager);

        void SetPointOffset(Vector3 offset);
        void ResetPointOffset();

        void OverrideRotation(float degreesAroundZ);
        void ResetRotation();

        void SetScaleOffset(Vector3 scale);
        void ResetScaleOffset();

        IPromise Show(bool continuePulsing = false);
        IPromise Show(Vector3 screenPoint, bool continuePulsing = false);
        IPromise Hide();
        IPromise TweenTo(Vector3 toScreenPoint, float duration, bool isLooping = false);
        /// <summary>
        /// Unlike in TweenTo and the Show overloads, continuePulsing defaults to true here.
        /// </summary>
        IPromise TweenFromTo(Vector3 fromScreenPoint, Vector3 toScreenPoint, float duration, bool isLooping = false, bool continuePulsing = true);
        IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping = false);
        void StopAllMovement();
        void Pause();
        void Resume();
    }
}
