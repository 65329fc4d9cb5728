/*
 * Treats an array of blurt controllers as one group. It forwards each blurt's drag and
 * state-change events through its own events, and sends group commands such as expressions,
 * unison, look-at, states and flags to the members, joining the resulting promises with All or
 * Sequence. DefaultPositions is the shared map of target spots: the MoveBlurtsToRegionWithZ
 * overloads fill it, ShuffleOrder rotates it, and MoveBlurtsToDefaultPositions walks blurts to it.
 * Call SetBlurts first, because every other method that reads _blurts, except
 * SetBlurtIdleBreaksEnabled, uses it without a null check. Blurts replaced by a later SetBlurts
 * are queued for MoveFinishedBlurtsToCelebrationSequence.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal class BlurtsGroupController : IBlurtsGroupController
    {
        [Inject] private ILogService _logService;
        
        [Inject] private IWaitPromiseService _waitPromiseService;

        /// <summary>
        /// The current group, in order. ShuffleOrder rotates this order, and GetBlurtBySound falls
        /// back to index 0 when no sound matches.
        /// </summary>
        private IBlurtController[] _blurts;

        /// <summary>
        /// Blurts replaced by SetBlurts, kept in the order they were queued.
        /// MoveFinishedBlurtsToCelebrationSequence takes them from the front.
        /// </summary>
        private readonly Queue<IBlurtController> _finishedBlurts;
        
        
        public event DraggableEventHandler Dragged;
        public event BlurtStateChangedHandler BlurtStateChanged;
        
        
        public BlurtsGroupController()
        {
            // Empty handlers make sure Dragged and BlurtStateChanged are never null, so the relay
            // methods can raise them without checking.
            Dragged += (x, y) => {};
            BlurtStateChanged += (x,y) => {};
            DefaultPositions = new Dictionary<IBlurtController, Vector3>();
            _finishedBlurts = new Queue<IBlurtController>();
        }

        public void SetBlurts(IBlurtController[] blurts)
        {
            // Before the swap, the previous group is queued as finished. For example, a group of 3
            // followed by SetBlurts with 4 leaves 3 blurts in the queue.
            if (_blurts != null)
            {
                if (_blurts.Length > 0)
                {
                    foreach (var blurt in _blurts)
                    {
                        _finishedBlurts.Enqueue(blurt);
                    }
                }
            }
            
            _blurts = blurts;
            // Only the new blurts are subscribed here. Nothing removes the handlers from queued
            // blurts, so their drag and state events still reach this group's events.
            SetupBlurtCallbacks();
            // An empty map fails the count check in MoveBlurtsToRegionWithZ, so the next move
            // recomputes targets for the new blurts.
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
        /// Builds a new list, in _blurts order, of every blurt whose State is anything but Placed,
        /// including Held, Finished and Celebrating.
        /// </summary>
        public List<IBlurtController> GetUnplacedBlurts()
        {
            var unplacedBlurts = new List<IBlurtController>();
            foreach (var blurt in _blurts)
            {
                if (blurt.State != BlurtState.Placed)
                {
                    unplacedBlurts.Add(blurt);
                }
            }

            return unplacedBlurts;
        }

        public void SetStatesAll(BlurtState state)
        {
            for (var index = 0; index < _blurts.Length; index++)
            {
                _blurts[index].State = state;
            }
        }

        /// <summary>
        /// Each chosen blurt gets its own sequence: an optional random wait, then PlayExpression.
        /// These sequences run side by side, and the returned promise waits for all of them.
        /// </summary>
        public IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts, bool randomizeTime)
        {
            var expressingBlurts = onlyUnplacedBlurts ? 
                GetUnplacedBlurts().ToArray() : _blurts;

            var expressionPromises = new IPromise[expressingBlurts.Length];
            for (var i = 0; i < expressingBlurts.Length; i++)
            {
                var promiseList = new List<Func<IPromise>>();
                if (randomizeTime)
                {
                    // The wait is wrapped in a lambda, so the random delay between 0 and 0.75 is
                    // drawn for each blurt only when its sequence starts, and the blurts react out
                    // of step.
                    promiseList.Add(() => _waitPromiseService.Run(MathUtilities.GetRandom(0f, 0.75f)));
                }
                
                // A copy of i is needed because a for loop shares one variable across iterations.
                // Without it, every lambda would read i after the loop, which equals Length, and
                // go out of range.
                var iLocal = i;
                promiseList.Add(() => expressingBlurts[iLocal].PlayExpression(expression));

                expressionPromises[i] = promiseList.Sequence();
            }

            return expressionPromises.All();
        }


        /// <summary>
        /// Takes exactly transforms.Length blurts from the front of the queue. Queue.Dequeue throws
        /// if fewer are queued. Each blurt is activated, told the group size and its slot index,
        /// walks to its transform's position and then turns to its rotation over 0.01. The method
        /// returns nothing, so callers cannot wait for the arrangement.
        /// </summary>
        public void MoveFinishedBlurtsToCelebrationSequence(Transform[] transforms)
        {
            var groupSize = transforms.Length;
            var finishedBlurts = new IBlurtController[groupSize];
            var arrangementPromises = new IPromise[groupSize];
            for (var i = 0; i < groupSize; i++)
            {
                var iLocal = i;
                // With 3 queued blurts and 2 transforms, the first two queued are used and the
                // third stays for a later call.
                var finishedBlurt = _finishedBlurts.Dequeue();
                finishedBlurt.SetActive(true);
                finishedBlurt.CelebrationGroupSize = groupSize;
                finishedBlurt.AnimatorLinkPosition = iLocal;
                
                arrangementPromises[iLocal] = finishedBlurt
                    .WalkToTarget(transforms[iLocal].position)
                    .Chain(() => finishedBlurt.RotateToValue(transforms[iLocal].rotation,0.01f));

                finishedBlurts[iLocal] = finishedBlurt;
            }

            // States change only after every blurt has both walked and rotated, so each blurt in
            // the arrangement starts celebrating after all have arrived.
            arrangementPromises.All().Then(() =>
            {
                for (var i = 0; i < groupSize; i++)
                {
                    finishedBlurts[i].State = BlurtState.Celebrating;
                }
            });
        }


        /// <summary>
        /// Targets are rebuilt only when the map size differs from the group size. If the map is
        /// already full, zRange is ignored and the stored targets are used. Each target keeps the
        /// blurt's current root x and y and takes a z from MathUtilities.GetRandom over zRange.Key
        /// and zRange.Value.
        /// </summary>
        public IPromise MoveBlurtsToRegionWithZ(KeyValuePair<float, float> zRange)
        {
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    var pos = blurt.RootPosition;
                    var defaultPosition = pos.WithZ(MathUtilities.GetRandom(zRange.Key, zRange.Value));
                    DefaultPositions[blurt] = defaultPosition;
                }
            }
            
            return MoveBlurtsToDefaultPositions();
        }
        
        /// <summary>
        /// Same as the range overload, but every rebuilt target gets the same z. Root (1, 0, 9)
        /// with zValue 4 becomes (1, 0, 4).
        /// </summary>
        public IPromise MoveBlurtsToRegionWithZ(float zValue)
        {
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    var pos = blurt.RootPosition;
                    var defaultPosition = pos.WithZ(zValue);
                    DefaultPositions[blurt] = defaultPosition;
                }
            }
            
            return MoveBlurtsToDefaultPositions();
        }


        /// <summary>
        /// Walks every blurt to its stored target at the same time. Each blurt must have an entry
        /// in DefaultPositions, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private IPromise MoveBlurtsToDefaultPositions()
        {
            var blurtMovePromises = new List<IPromise>();
            
            // Update existing Blurts
            foreach (var blurt in _blurts)
            {
                var localBlurt = blurt;
                var promise = localBlurt.WalkToTarget(DefaultPositions[localBlurt]).Then(() =>
                {
                    // After arriving, the stored target is replaced by the blurt's actual root
                    // position. Later shuffles and moves then start from where it really stopped,
                    // not from the requested point.
                    DefaultPositions[localBlurt] = localBlurt.RootPosition;
                });
                
                blurtMovePromises.Add(promise);
            }

            return blurtMovePromises.All();
        }

        /// <summary>
        /// Linear search using ordinal string equality. When nothing matches it returns the first
        /// blurt instead of null, and it throws IndexOutOfRangeException on an empty group.
        /// </summary>
        public IBlurtController GetBlurtBySound(string soundId)
        {
            foreach (var blurt in _blurts)
            {
                if (blurt.SoundId == soundId)
                {
                    return blurt;
                }
            }
            
            return _blurts[0];
        }
        
        

        /// <summary>
        /// Starts unison on every blurt at once and resolves when all of them have finished.
        /// </summary>
        public IPromise PlayUnison()
        {
            var unisonPromises = new IPromise[_blurts.Length];
            for (var index = 0; index < _blurts.Length; index++)
            {
                unisonPromises[index] = _blurts[index].PlayUnison();
            }

            return unisonPromises.All();
        }
        

        public void SetBlurtIdleBreaksEnabled(bool toEnable)
        {
            // This is the only member that allows a call before SetBlurts; it does nothing until a
            // group exists.
            if (_blurts == null) return;
            foreach (var blurt in _blurts)
            {
                blurt.AreIdleBreaksEnabled = toEnable;
            }
        }

        /// <summary>
        /// Every blurt must already have a DefaultPositions entry. The targets are gathered in
        /// array order and rotated one place with RotateElements, then written back, so each blurt
        /// receives a neighbour's target. Blurts then walk one at a time. When all walks are done,
        /// _blurts is rotated back.
        /// </summary>
        public IPromise ShuffleOrder()
        {
            var originalPositions = new Vector3[_blurts.Length];
            for (var i = 0; i < _blurts.Length; i++)
            {
                originalPositions[i] = DefaultPositions[_blurts[i]];
            }
                
            // Rotate Blurts to new positions
            originalPositions.RotateElements(true);
            for (var i = 0; i < _blurts.Length; i++)
            {
                DefaultPositions[_blurts[i]] = originalPositions[i];
            }
                
            // Walk Blurts to their new positions
            var shuffleCompletedPromiseList = new List<IPromise>();
            // Storing functions instead of promises means each walk starts only when Sequence
            // reaches it. The rigid body is switched on just before that blurt moves.
            var walkToPromises = new Func<IPromise>[_blurts.Length];
            for (var i = 0; i < _blurts.Length; i++)
            {
                var blurt = _blurts[i];
                var shuffleCompletedPromise = new Promise();
                walkToPromises[i] = () =>
                {
                    blurt.IsRigidBodyEnabled = true;
                    return blurt.WalkToTarget(DefaultPositions[blurt]).Then(() => shuffleCompletedPromise.Resolve());
                };
                shuffleCompletedPromiseList.Add(shuffleCompletedPromise);
            }
            walkToPromises.Sequence();
            
            // The returned promise waits on the shuffleCompleted promises, which are resolved as
            // each walk in the sequence above finishes.
            return shuffleCompletedPromiseList.All().Chain(() =>
            {
                // Unrotate blurts so that round-initial order is unchanged
                _blurts.RotateElements(false);

                return Promise.Resolved();
            });
        }

        /// <summary>
        /// The target blurt is skipped so it does not look at itself. A null target passes null to
        /// LookAt through the ?. operator.
        /// </summary>
        public void MakeAllLookAt(IBlurtController targetBlurt, bool onlyUnplacedBlurts)
        {
            var blurtsToLook = onlyUnplacedBlurts ? GetUnplacedBlurts().ToArray() : _blurts;
            foreach (var blurt in blurtsToLook)
            {
                if (blurt != targetBlurt)
                {
                    blurt.LookAt(targetBlurt?.Transform);
                }
                
            }
        }


        /// <summary>
        /// Places blurts at once by setting RootPosition, without walking, and records those spots
        /// as targets. startSpots must have at least as many entries as _blurts; extra spots are
        /// ignored. Dictionary.Add throws if the same controller appears twice.
        /// </summary>
        public void SetBlurtStartingPositions(Transform[] startSpots)
        {
            DefaultPositions.Clear();
            for (var i = 0; i < _blurts.Length; i++)
            {
                _blurts[i].RootPosition = startSpots[i].position;
                DefaultPositions.Add(_blurts[i], startSpots[i].position);
            }
        }

        /// <summary>
        /// Keyed by controller instance. It is reset by SetBlurts and SetBlurtStartingPositions and
        /// updated after every walk.
        /// </summary>
        public Dictionary<IBlurtController, Vector3> DefaultPositions { get; private set; }
    }
}
