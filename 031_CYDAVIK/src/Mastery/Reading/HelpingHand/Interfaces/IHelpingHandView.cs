/*
 * View contract that the helping hand controller drives: it exposes the camera, receives animation
 * and shadow managers through setter-only properties, and carries the offset, show, hide and tween
 * operations. No parameter has a default here, so every caller passes continuePulsing and
 * isLooping explicitly.
 */
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand.Interfaces
{
    public interface IHelpingHandView : IView
    {
        Camera Camera { get; }

        /// <summary>
        /// Write-only, so the manager can be assigned but not read back through this interface.
        /// </summary>
        HelpingHandAnimationManager AnimationManager { set; }
        HelpingHandShadow ShadowManager { set; }

        void SetPointOffset(Vector3 offset);
        void ResetPointOffset();

        void OverrideRotation(float degreesAroundZ);
        void ResetRotation();

        void SetScaleOffset(Vector3 scale);
        void ResetScaleOffset();

        IPromise Show(bool continuePulsing);
        IPromise Show(Vector3 worldPoint, bool continuePulsing);
        IPromise Hide();
        IPromise TweenTo(Vector3 toWorldPoint, float duration, bool isLooping);
        IPromise TweenFromTo(Vector3 fromWorldPoint, Vector3 toWorldPoint, float duration, bool isLooping, bool continuePulsing);
        IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping);
        void StopAllMovement();
        void Dispose();
        void Pause();
        void Resume();
    }
}
