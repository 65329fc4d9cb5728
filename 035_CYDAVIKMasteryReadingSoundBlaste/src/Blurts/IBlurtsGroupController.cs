/*
 * Declares the contract for a controller that treats a set of blurts as one group. It takes the
 * blurts through SetBlurts and exposes their default positions keyed by controller, along with
 * drag and state-change events. It also offers group operations such as expressions, moves, unison
 * play, shuffling and look-at, several of which return an IPromise so callers can chain on
 * completion.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal interface IBlurtsGroupController
    {
        // PROPERTIES
        Dictionary<IBlurtController, Vector3> DefaultPositions { get; }

        // EVENTS
        event DraggableEventHandler Dragged;
        event BlurtStateChangedHandler BlurtStateChanged;

        // SETUP
        void SetBlurts(IBlurtController[] blurts);
        void SetAllDraggablesEnabled(bool toEnable);

        // OPERATIONS
        List<IBlurtController> GetUnplacedBlurts();
        void SetStatesAll(BlurtState state);
        IPromise MakeBlurtsPlayExpression(
            BlurtExpression expression,
            bool onlyUnplacedBlurts,
            bool randomizeTime
        );
        void MoveFinishedBlurtsToCelebrationSequence(Transform[] transforms);
        /// <summary>
        /// The z range comes as a pair of floats; the overload below takes one fixed z value
        /// instead.
        /// </summary>
        IPromise MoveBlurtsToRegionWithZ(KeyValuePair<float, float> zRange);
        IPromise MoveBlurtsToRegionWithZ(float zValue);
        IBlurtController GetBlurtBySound(string soundId);
        IPromise PlayUnison();
        void SetBlurtIdleBreaksEnabled(bool toEnable);
        IPromise ShuffleOrder();
        void MakeAllLookAt(IBlurtController targetBlurt, bool onlyUnplacedBlurts);
        void SetBlurtStartingPositions(Transform[] startSpots);
    }
}
