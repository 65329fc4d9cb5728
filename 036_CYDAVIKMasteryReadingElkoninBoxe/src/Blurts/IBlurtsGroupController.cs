/*
 * Contract for driving a set of blurts as one group, implemented by BlurtsGroupController. Setup
 * must run before SetBlurts. MoveBlurtsToRegionWithZ fills DefaultPositions and ShuffleOrder reads
 * it. Every member that returns a promise resolves after every affected blurt has finished, while
 * MoveFinishedBlurtsToCelebrationSequence returns nothing.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal interface IBlurtsGroupController
    {
        #region Properties
        /// <summary>
        /// The getter hands out the live dictionary, so callers can change its entries.
        /// </summary>
        Dictionary<IBlurtController, Vector3> DefaultPositions { get; }
        #endregion

        #region Events
        event DraggableEventHandler Dragged;
        event BlurtStateChangedHandler BlurtStateChanged;
        #endregion

        #region Public
        void Setup(SFXKeys sfxKeys);
        void SetBlurts(IBlurtController[] blurts);
        void SetAllDraggablesEnabled(bool toEnable);
        List<IBlurtController> GetAllBlurts();
        List<IBlurtController> GetUnplacedBlurts();
        void SetStatesAll(BlurtState state);
        IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts, bool randomizeTime);
        void MoveFinishedBlurtsToCelebrationSequence(KeyValuePair<Transform, Transform>[] transformPairs);
        IPromise MoveBlurtsToRegionWithZ(KeyValuePair<float, float> zRange);
        IPromise MoveBlurtsToRegionWithZ(float zValue);
        /// <summary>
        /// Falls back to the first blurt when no SoundId matches.
        /// </summary>
        IBlurtController GetBlurtBySound(string soundId);
        IPromise MoveBlurtsToDogsBack();
        IPromise PlayUnison(string word);
        IPromise LeaveDogsBack(bool isSuccess, int version);
        void SetBlurtIdleBreaksEnabled(bool toEnable);
        IPromise ShuffleOrder(bool forward);
        void MakeAllLookAt(IBlurtController targetBlurt, bool onlyUnplacedBlurts);
        #endregion
    }
}
