/*
 * Coordinates a group of blurt controllers as one unit. It re-raises each blurt's drag and state
 * events through its own events, applies settings, states, expressions and walks to every blurt,
 * and combines their promises with PromiseUtilities.All. SetBlurts must run before most members,
 * because they read _blurts without a null check. Each SetBlurts call moves the previous array
 * into a queue that MoveFinishedBlurtsToCelebrationSequence later draws from. DefaultPositions
 * maps each current blurt to its walk target; it is filled by SetBlurtStartingPositions or
 * MoveBlurtsToRegionWithZ and must be filled before ShuffleOrder runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtsGroupController : IBlurtsGroupController
    {
        [Inject] private ILogService _logService;
        [Inject] private IWaitPromiseService _waitPromiseService;

        private IBlurtController[] _blurts;

        /// <summary>
        /// Receives every blurt from each replaced array, in array order. The celebration move
        /// drains it first-in, first-out.
        /// </summary>
        private readonly Queue<IBlurtController> _finishedBlurts;
        public Dictionary<IBlurtController, Vector3> DefaultPositions { get; private set; }

        public event DraggableEventHandler Dragged;
        public event BlurtStateChangedHandler BlurtStateChanged;

        /// <summary>
        /// Empty delegates are attached so Dragged and BlurtStateChanged can be invoked without a
        /// null check, even when nothing has subscribed.
        /// </summary>
        public BlurtsGroupController()
        {
            Dragged = delegate { };
            BlurtStateChanged = delegate { };
            DefaultPositions = new Dictionary<IBlurtController, Vector3>();
            _finishedBlurts = new Queue<IBlurtController>();
        }

        public void SetBlurts(IBlurtController[] blurts)
        {
            // The outgoing set is queued before it is replaced, so blurts from an earlier round
            // can be reused in the celebration.
            if (_blurts != null && _blurts.Length > 0)
            {
                foreach (var blurt in _blurts)
                {
                    _finishedBlurts.Enqueue(blurt);
                }
            }

            _blurts = blurts;
            SetupBlurtCallbacks();
            // Clearing the map makes the next MoveBlurtsToRegionWithZ compute fresh targets for
            // the new blurts instead of reusing the old ones.
            DefaultPositions.Clear();
        }

        private void SetupBlurtCallbacks()
        {
            foreach (var blurt in _blurts)
            {
                blurt.Dragged += OnBlurtDragged;
                blurt.StateChanged += OnBlurtStateChanged;
            }
        }

        private void OnBlurtDragged(object sender, DraggableEventArgs args)
        {
            // The original sender is passed through, so subscribers see which blurt raised the
            // event rather than this controller.
            Dragged(sender, args);
        }

        private void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
        {
            BlurtStateChanged(sender, args);
        }

        public void SetAllDraggablesEnabled(bool toEnable)
        {
            foreach (var blurt in _blurts)
            {
                blurt.IsDraggableEnabled = toEnable;
            }
        }

        /// <summary>
        /// Returns a new list of every blurt whose state is not Placed, in array order. The list is
        /// empty when every blurt is placed.
        /// </summary>
        public List<IBlurtController> GetUnplacedBlurts()
        {
            var unplacedBlurts = new List<IBlurtController>();
            foreach (var blurt in _blurts)
            {
                if (blurt.State == BlurtState.Placed)
                {
                    continue;
                }

                unplacedBlurts.Add(blurt);
            }

            return unplacedBlurts;
        }

        public void SetStatesAll(BlurtState state)
        {
            for (var b = 0; b < _blurts.Length; b++)
            {
                _blurts[b].State = state;
            }
        }

        public IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts, bool randomizeTime)
        {
            // ToArray takes a snapshot, so the set of blurts is fixed when the method is called,
            // not when each delayed expression starts.
            var expressingBlurts = onlyUnplacedBlurts ? GetUnplacedBlurts().ToArray() : _blurts;
            var expressionPromises = new IPromise[expressingBlurts.Length];
            for (var b = 0; b < expressingBlurts.Length; b++)
            {
                var sequence = new List<Func<IPromise>>();
                if (randomizeTime)
                {
                    // Each blurt gets its own random wait, drawn with bounds 0 and 0.75F, so their
                    // expressions do not all start together.
                    sequence.Add(() => _waitPromiseService.Run(MathUtilities.GetRandom(0, 0.75F)));
                }

                // A for loop shares b across iterations. Without this copy, each deferred lambda
                // would see the final value, expressingBlurts.Length, and index past the end of
                // the array.
                var iLocal = b;
                sequence.Add(() => expressingBlurts[iLocal].PlayExpression(expression));

                expressionPromises[b] = PromiseUtilities.Sequence(sequence);
            }

            return PromiseUtilities.All(expressionPromises);
        }

        public void MoveFinishedBlurtsToCelebrationSequence(Transform[] transforms)
        {
            // One blurt is dequeued per transform, so the queue must hold at least
            // transforms.Length blurts or Dequeue throws InvalidOperationException. For example,
            // with three transforms the three oldest queued blurts get AnimatorLinkPosition 0, 1
            // and 2 and CelebrationGroupSize 3.
            var groupSize = transforms.Length;
            var finishedBlurts = new IBlurtController[groupSize];
            var promises = new IPromise[groupSize];
            for (var p = 0; p < groupSize; p++)
            {
                var iLocal = p;
                var finishedBlurt = _finishedBlurts.Dequeue();
                finishedBlurt.SetActive(true);
                finishedBlurt.CelebrationGroupSize = groupSize;
                finishedBlurt.AnimatorLinkPosition = iLocal;
                // The rotation to the spot's rotation is chained after the walk, so it starts only
                // once the walk resolves.
                promises[iLocal] = finishedBlurt.WalkToTarget(transforms[iLocal].position)
                    .Chain(() => finishedBlurt.RotateToValue(transforms[iLocal].rotation, 0.01f));
                finishedBlurts[iLocal] = finishedBlurt;
            }

            // States switch to Celebrating only after every blurt has arrived. The method returns
            // nothing, so callers cannot wait for that switch.
            PromiseUtilities.All(promises)
                .Then(() =>
                {
                    for (var f = 0; f < groupSize; f++)
                    {
                        finishedBlurts[f].State = BlurtState.Celebrating;
                    }
                });
        }

        public IPromise MoveBlurtsToRegionWithZ(KeyValuePair<float, float> zRange)
        {
            // Targets are rebuilt only when the map does not hold one entry per blurt. A repeat
            // call with a different range therefore reuses the stored targets instead of drawing
            // new ones.
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    var randomZ = MathUtilities.GetRandom(zRange.Key, zRange.Value);
                    // Each target is the blurt's current RootPosition passed through WithZ,
                    // together with a value drawn between the range's key and value.
                    var defaultPosition = blurt.RootPosition.WithZ(randomZ);
                    DefaultPositions[blurt] = defaultPosition;
                }
            }

            return MoveBlurtsToDefaultPositions();
        }

        public IPromise MoveBlurtsToRegionWithZ(float zValue)
        {
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    var defaultPosition = blurt.RootPosition.WithZ(zValue);
                    DefaultPositions[blurt] = defaultPosition;
                }
            }

            return MoveBlurtsToDefaultPositions();
        }

        private IPromise MoveBlurtsToDefaultPositions()
        {
            var walkPromises = new List<IPromise>();

            foreach (var blurt in _blurts)
            {
                var localBlurt = blurt;
                // After each walk, the entry is overwritten with where the blurt actually ended
                // up, so later moves and ShuffleOrder start from real positions.
                var walkPromise = localBlurt.WalkToTarget(DefaultPositions[localBlurt])
                    .Then(() => { DefaultPositions[localBlurt] = localBlurt.RootPosition; });
                walkPromises.Add(walkPromise);
            }

            return PromiseUtilities.All(walkPromises);
        }

        public IBlurtController GetBlurtBySound(string soundId)
        {
            foreach (var blurt in _blurts)
            {
                if (blurt.SoundId == soundId)
                {
                    return blurt;
                }
            }

            // With no sound match, the first blurt is returned. If _blurts is empty, this indexing
            // throws instead.
            return _blurts[0];
        }

        public IPromise PlayUnison()
        {
            var finishUnisonPromises = new IPromise[_blurts.Length];
            for (var b = 0; b < _blurts.Length; b++)
            {
                finishUnisonPromises[b] = _blurts[b].PlayUnison();
            }

            return PromiseUtilities.All(finishUnisonPromises);
        }

        public void SetBlurtIdleBreaksEnabled(bool toEnable)
        {
            // This is the only member here that tolerates SetBlurts not having been called yet.
            if (_blurts == null)
            {
                return;
            }

            foreach (var blurt in _blurts)
            {
                blurt.AreIdleBreaksEnabled = toEnable;
            }
        }

        public IPromise ShuffleOrder()
        {
            // Every blurt must already have a DefaultPositions entry, or the indexer throws
            // KeyNotFoundException.
            var positions = new Vector3[_blurts.Length];
            for (var b = 0; b < _blurts.Length; b++)
            {
                positions[b] = DefaultPositions[_blurts[b]];
            }

            // Rotating the positions and writing them back gives each blurt a target that another
            // blurt held. The group trades places without changing the set of spots.
            positions.RotateElements(true);

            for (var b = 0; b < _blurts.Length; b++)
            {
                DefaultPositions[_blurts[b]] = positions[b];
            }

            var shufflePromises = new List<IPromise>();
            var shuffleSequence = new Func<IPromise>[_blurts.Length];
            for (var b = 0; b < _blurts.Length; b++)
            {
                var blurt = _blurts[b];
                // Each blurt gets its own promise, resolved when its walk finishes. The returned
                // promise waits on these, not on the result of Sequence.
                var shuffleCompleted = new Promise();
                shuffleSequence[b] = () =>
                {
                    // The rigid body is switched on just before each walk and is not switched off
                    // again here.
                    blurt.IsRigidBodyEnabled = true;
                    return blurt.WalkToTarget(DefaultPositions[blurt])
                        .Then(() => shuffleCompleted.Resolve());
                };
                shufflePromises.Add(shuffleCompleted);
            }

            // The walks are started only through Sequence; the promise Sequence returns is not
            // kept.
            PromiseUtilities.Sequence(shuffleSequence);

            return PromiseUtilities.All(shufflePromises)
                .Chain(() =>
                    {
                        // Once all walks finish, the _blurts array itself is rotated with false.
                        // This changes which blurt sits at each index for later index-based calls,
                        // such as SetBlurtStartingPositions and the fallback in GetBlurtBySound.
                        _blurts.RotateElements(false);
                        return Promise.Resolved();
                    }
                );
        }

        public void MakeAllLookAt(IBlurtController targetBlurt, bool onlyUnplacedBlurts)
        {
            var blurtsToLookAt = onlyUnplacedBlurts ? GetUnplacedBlurts().ToArray() : _blurts;
            foreach (var blurt in blurtsToLookAt)
            {
                if (blurt != targetBlurt)
                {
                    // The target itself is skipped so it never looks at itself. A null target
                    // reaches LookAt as a null Transform through the ?. operator.
                    blurt.LookAt(targetBlurt?.Transform);
                }
            }
        }

        public void SetBlurtStartingPositions(Transform[] startSpots)
        {
            // Blurts are paired with spots by index, so startSpots needs at least as many entries
            // as _blurts. Add throws if the same blurt appears twice in the array.
            DefaultPositions.Clear();
            for (var b = 0; b < _blurts.Length; b++)
            {
                _blurts[b].RootPosition = startSpots[b].position;
                DefaultPositions.Add(_blurts[b], startSpots[b].position);
            }
        }
    }
}
