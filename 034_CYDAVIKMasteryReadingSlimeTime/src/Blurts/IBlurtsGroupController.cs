/*
 * Acts on the blurts handed over by SetBlurts. It can toggle dragging, set states, and play
 * expressions, optionally only on unplaced blurts and at random times. It can also move blurts,
 * shuffle them, make them look at one blurt, and find one by sound id. Its Dragged and
 * BlurtStateChanged events use the same handler types as a single blurt's.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using UnityEngine;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal interface IBlurtsGroupController
    {
        Dictionary<IBlurtController, Vector3> DefaultPositions { get; }

        event DraggableEventHandler Dragged;

        event BlurtStateChangedHandler BlurtStateChanged;

        void SetBlurts(IBlurtController[] blurts);

        void SetAllDraggablesEnabled(bool toEnable);

        List<IBlurtController> GetUnplacedBlurts();

        void SetStatesAll(BlurtState state);

        IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts, bool randomizeTime);

        void MoveFinishedBlurtsToCelebrationSequence(Transform[] transforms);

		/// <summary>
		/// Two overloads: one takes a z range as a key/value pair of floats, the other a single z
		/// value.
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
