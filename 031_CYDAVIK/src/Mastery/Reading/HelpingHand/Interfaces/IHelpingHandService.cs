/*
 * Service-level facade for the helping hand: Initialize returns a promise, then offsets, rotation
 * and scale can be set or reset and the hand can be shown, hidden or tweened between world points.
 * IsVisible reports visibility, and Reset, Dispose, Pause and Resume manage its lifetime.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand.Interfaces
{
    public interface IHelpingHandService
    {
        bool IsVisible { get; }

        IPromise Initialize();

        void SetPointOffset(Vector3 offset);
        void ResetPointOffset();

        void OverrideRotation(float degreesAroundZ);
        void ResetRotation();

        void SetScaleOffset(Vector3 scale);
        void ResetScaleOffset();

        IPromise Show(bool continuePulsing = false);
        IPromise Show(Vector3 worldPoint, bool continuePulsing = false);
        IPromise Hide();
        IPromise TweenTo(Vector3 toWorldPoint, float duration, bool isLooping = false);
        /// <summary>
        /// continuePulsing defaults to true here, while both Show overloads default it to false.
        /// </summary>
        IPromise TweenFromTo(Vector3 fromWorldPoint, Vector3 toWorldPoint, float duration, bool isLooping = false, bool continuePulsing = true);
        IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping = false);

        void Reset();
        void Dispose();
        void Pause();
        void Resume();
    }
}
