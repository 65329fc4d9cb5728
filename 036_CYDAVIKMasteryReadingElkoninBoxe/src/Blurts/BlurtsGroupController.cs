/*
 * Coordinates a set of blurt controllers as one group. Group-wide commands go out to every current
 * blurt, and the blurts' promises are merged with PromiseUtilities.All, so callers wait for the
 * slowest one. Setup must run first; it creates the event delegates, the position dictionary and
 * the finished queue. SetBlurts then swaps in a new set, queues the old set for a later
 * celebration and clears the stored positions. MoveBlurtsToRegionWithZ builds DefaultPositions
 * lazily and ShuffleOrder reorders them, so both methods depend on that shared dictionary. Drag
 * and state-change events from each blurt are re-raised as the group's own events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.LogServices.Interfaces.V1.Interfaces;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Gameplay.SFX;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal class BlurtsGroupController : IBlurtsGroupController
    {
        #region Fields

        //-----------------------------------
        // References:
        //-----------------------------------

        [Inject]
        private ILogService _logService;
        
        [Inject]
        private IWaitPromiseService _waitPromiseService;
        
        [Inject]
        private IGameAudioService _gameAudioService;
        
        //-----------------------------------
        // Backing Variables:
        //-----------------------------------
        
        private IBlurtController[] _blurts;
        /// <summary>
        /// Holds blurts retired by earlier SetBlurts calls in the order they were retired.
        /// MoveFinishedBlurtsToCelebrationSequence dequeues from the front, so the oldest retired
        /// set is reused first.
        /// </summary>
        private Queue<IBlurtController> _finishedBlurts;
        /// <summary>
        /// Supplies the CelebrationLoop key that is played once the celebration walk ends.
        /// </summary>
        private SFXKeys _sfxKeys;
        
        #endregion

        #region Properties

        //-----------------------------------
        // Public
        //-----------------------------------

        public Dictionary<IBlurtController, Vector3> DefaultPositions { get; private set; }
        
        #endregion
        
        #region Events

        //-----------------------------------
        // Public
        //-----------------------------------

        public event DraggableEventHandler Dragged;
        public event BlurtStateChangedHandler BlurtStateChanged;
        
        #endregion

        #region Setup

        //-----------------------------------
        // Public
        //-----------------------------------
        
        public void Setup(SFXKeys sfxKeys)
        {
            // The no-op handlers let Dragged and BlurtStateChanged be invoked without a null
            // check. Because the assignment replaces the delegate, any handler subscribed before
            // Setup is dropped, so subscribers must attach afterwards.
            Dragged = (_, _) => { };
            BlurtStateChanged = (_, _) => { };
            DefaultPositions = new();
            // Setup must come before SetBlurts, which enqueues into _finishedBlurts and clears
            // DefaultPositions.
            _finishedBlurts = new();
            _sfxKeys = sfxKeys;
        }
        #endregion

        #region Public
        
        /// <summary>
        /// Replaces the current set and queues the old one. For example, with sets [A,B], then
        /// [C,D], then [E], the finished queue holds A, B, C, D in that order.
        /// </summary>
        public void SetBlurts(IBlurtController[] blurts)
        {
            if (_blurts != null && _blurts.Length != 0)
            {
                foreach (var blurt in _blurts)
                {
                    _finishedBlurts.Enqueue(blurt);
                }
            }
            
            _blurts = blurts;
            SetupBlurtCallbacks();
            // The stored positions belong to the previous set, so they are dropped here. The next
            // MoveBlurtsToRegionWithZ call sees a count mismatch and rebuilds them.
            DefaultPositions.Clear();
        }

        /// <summary>
        /// Prevents user from dragging the blurts, but does not stop blurts' idle motions from playing.
        /// </summary>
        public void SetAllDraggablesEnabled(bool toEnable)
        {
            // Requires SetBlurts to have run, since _blurts is read directly here.
            foreach (var blurt in _blurts)
            {
                blurt.IsDraggableEnabled = toEnable;
            }
        }

        public List<IBlurtController> GetAllBlurts()
        {
            // ToList builds a new list, so adding or removing items in it leaves the group's array
            // unchanged.
            return _blurts.ToList();
        }
        
        public List<IBlurtController> GetUnplacedBlurts()
        {
            var unplacedBlurts = new List<IBlurtController>();
            foreach (var blurt in _blurts)
            {
                // Any state other than Placed counts as unplaced, including Held, Finished and
                // Moving.
                if (blurt.State != BlurtState.Placed)
                {
                    unplacedBlurts.Add(blurt);
                }
            }
            
            return unplacedBlurts;
        }

        //-----------------------------------
        // Blurt group-wide methods
        // (These methods are needed when a single blurt can't be interacted
        // without notifying the entire group of blurts)
        //-----------------------------------
        public void SetStatesAll(BlurtState state)
        {
            for (int i = 0; i < _blurts.Length; i++)
            {
                _blurts[i].State = state;
            }
        }

        public IPromise MakeBlurtsPlayExpression(BlurtExpression expression, bool onlyUnplacedBlurts, bool randomizeTime)
        {
            var expressingBlurts = onlyUnplacedBlurts ? GetUnplacedBlurts().ToArray() : _blurts;
            var allBlurtPromises = new IPromise[expressingBlurts.Length];
            for (int i = 0; i < expressingBlurts.Length; i++)
            {
                var blurtSequenceSteps = new List<System.Func<IPromise>>();
                if (randomizeTime)
                {
                    // With randomizeTime, each blurt first waits a time from
                    // MathUtilities.GetRandom(0, 0.75f), which staggers the starts of the
                    // expressions.
                    blurtSequenceSteps.Add(() => _waitPromiseService.Run(MathUtilities.GetRandom(0,0.75f), "soundhound.coroutines"));
                }
                
                // The lambda runs later inside the sequence, and a for-loop variable is shared
                // across iterations. Capturing i directly would read expressingBlurts.Length once
                // the loop ends and index out of range.
                int iLocal = i;
                blurtSequenceSteps.Add(() => expressingBlurts[iLocal].PlayExpression(expression));

                allBlurtPromises[i] = PromiseUtilities.Sequence(blurtSequenceSteps);

            }
            return PromiseUtilities.All(allBlurtPromises);
        }

        /// <summary>
        /// Takes one finished blurt per transform pair, so the queue must hold at least
        /// transformPairs.Length blurts; Dequeue on an empty Queue throws
        /// InvalidOperationException. The method returns nothing, so callers cannot wait on the
        /// walk.
        /// </summary>
        public void MoveFinishedBlurtsToCelebrationSequence(KeyValuePair<Transform, Transform>[] transformPairs)
        {
            int groupSize = transformPairs.Length;
            var finishedBlurts = new IBlurtController[groupSize];
            var moveAndRotateFinishedBlurtsPromises = new IPromise[groupSize];
            for (int i = 0; i < groupSize; i++)
            {
                var transformPair = transformPairs[i];
                var finishedBlurt = _finishedBlurts.Dequeue();
                finishedBlurt.SetActive(true);
                // Each blurt gets the group size and its own index; with three pairs, for example,
                // the size is 3 and the indices are 0, 1 and 2.
                finishedBlurt.CelebrationGroupSize = groupSize;
                finishedBlurt.AnimatorLinkPosition = i;
                // The Key transform sets the blurt's start point directly, while the Value
                // transform gives the walk target and the final rotation.
                finishedBlurt.RootPosition = transformPair.Key.position;
                moveAndRotateFinishedBlurtsPromises[i] = finishedBlurt.WalkToTarget(transformPair.Value.position).Chain(() => finishedBlurt.RotateToValue(transformPair.Value.rotation, 0.01f));
                finishedBlurts[i] = finishedBlurt;
            }

            // The loop sound and the Celebrating state begin only after every dequeued blurt has
            // both walked and turned.
            PromiseUtilities.All(moveAndRotateFinishedBlurtsPromises).Then(() =>
            {
                _gameAudioService.Play(_sfxKeys.CelebrationLoop);
                for (int i = 0; i < groupSize; i++)
                {
                    finishedBlurts[i].State = BlurtState.Celebrating;
                }
            });
        }

        /// <summary>
        /// DefaultPositions is rebuilt only when its count differs from the blurt count. After
        /// SetBlurts clears it, three blurts give 0 != 3, so each blurt gets its current
        /// RootPosition with Z from GetRandom(Key, Value). A second call finds 3 == 3, ignores
        /// zRange and walks the blurts to the stored positions.
        /// </summary>
        public IPromise MoveBlurtsToRegionWithZ(KeyValuePair<float, float> zRange)
        {
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    var defaultBonePosition = blurt.RootPosition.WithZ(MathUtilities.GetRandom(zRange.Key, zRange.Value));
                    DefaultPositions[blurt] = defaultBonePosition;
                }
            }
            return MoveBlurtsToDefaultPositions();
        }

        /// <summary>
        /// Follows the same lazy rule as the range overload, except that every blurt gets the same
        /// Z; once the positions are built, zValue is ignored.
        /// </summary>
        public IPromise MoveBlurtsToRegionWithZ(float zValue)
        {
            if (DefaultPositions.Count != _blurts.Length)
            {
                DefaultPositions.Clear();
                foreach (var blurt in _blurts)
                {
                    
                    var defaultBonePosition = blurt.RootPosition.WithZ(zValue);
                    DefaultPositions[blurt] = defaultBonePosition;
                }
            }
            return MoveBlurtsToDefaultPositions();
        }

        /// <summary>
        /// Walks all blurts toward their stored positions at the same time. Every blurt in _blurts
        /// needs an entry, or the dictionary indexer throws KeyNotFoundException.
        /// </summary>
        private IPromise MoveBlurtsToDefaultPositions()
        {
            var moveBlurtPromises = new List<IPromise>();
            foreach (var blurt in _blurts)
            {
                var localBlurt = blurt;
                var locallyStoredBlurtFollowPromise = localBlurt.WalkToTarget(DefaultPositions[localBlurt]).Then(() =>
                {
                    // On arrival, the stored position is overwritten with the blurt's actual
                    // RootPosition, so later moves and ShuffleOrder use where the blurt stopped,
                    // not the requested target.
                    DefaultPositions[localBlurt] = localBlurt.RootPosition;
                });
	            
                moveBlurtPromises.Add(locallyStoredBlurtFollowPromise);
            }
	        
            return PromiseUtilities.All(moveBlurtPromises);
        }

        /// <summary>
        /// Returns the first blurt whose SoundId equals soundId by ordinal comparison. If none
        /// matches, it falls back to the first blurt, and an empty set throws
        /// IndexOutOfRangeException.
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
        /// Starts every blurt's move at the same time and resolves when all have finished;
        /// PlayUnison and LeaveDogsBack follow the same pattern.
        /// </summary>
        public IPromise MoveBlurtsToDogsBack()
        {
            var dogsBackPromises = new IPromise[_blurts.Length];
            for (int i = 0; i < _blurts.Length; i++)
            {
                dogsBackPromises[i] = _blurts[i].MoveToDogsBack();
            }
            
            return PromiseUtilities.All(dogsBackPromises);
        }

        public IPromise PlayUnison(string word)
        {
            var unisonPromises = new IPromise[_blurts.Length];
            for (int i = 0; i < _blurts.Length; i++)
            {
                unisonPromises[i] = _blurts[i].PlayUnison(word);
            }
            
            return PromiseUtilities.All(unisonPromises);
        }

        public IPromise LeaveDogsBack(bool isSuccess, int version)
        {
            var dogsBackPromises = new IPromise[_blurts.Length];
            for (int i = 0; i < _blurts.Length; i++)
            {
                dogsBackPromises[i] = _blurts[i].LeaveDogsBack(isSuccess, version);
            }
            
            return PromiseUtilities.All(dogsBackPromises);
        }

        public void SetBlurtIdleBreaksEnabled(bool toEnable)
        {
            // Does nothing until SetBlurts has supplied a set.
            if (_blurts == null) return;
            
            foreach (var blurt in _blurts)
            {
                blurt.AreIdleBreaksEnabled = toEnable;
            }
        }

        /// <summary>
        /// Requires DefaultPositions to contain every blurt. The stored positions are copied out in
        /// _blurts order, reordered with RotateElements and written back. No blurt walks during the
        /// shuffle; a later MoveBlurtsToRegionWithZ call finds the count unchanged and walks each
        /// blurt to its new position.
        /// </summary>
        public IPromise ShuffleOrder(bool forward)
        {
            var temporaryBlurtList = new Vector3[_blurts.Length];
            for (int i = 0; i < _blurts.Length; i++)
            {
                temporaryBlurtList[i] = DefaultPositions[_blurts[i]];
            }
            
            temporaryBlurtList.RotateElements(forward);
            
            for (int i = 0; i < _blurts.Length; i++)
            {
                DefaultPositions[_blurts[i]] = temporaryBlurtList[i];
            }
            
            var shuffleCompletedPromises = new List<IPromise>();
            var blurtShuffleMotions = new Func<IPromise>[_blurts.Length];
            for (int i = 0; i < _blurts.Length; i++)
            {
                var blurt = _blurts[i];
                // These promises are created up front because the step functions run later, inside
                // the sequence, so All has promises to wait on from the start.
                var shuffleCompleted = new Promise();
                blurtShuffleMotions[i] = () =>
                {
                    blurt.IsRigidBodyEnabled = true;
                    // Each step rotates its blurt to identity with duration 0 and then resolves
                    // that blurt's own promise.
                    return blurt.RotateToValue(Quaternion.identity, 0).Then(shuffleCompleted.Resolve);
                };

                shuffleCompletedPromises.Add(shuffleCompleted);
            }
            
            PromiseUtilities.Sequence(blurtShuffleMotions);
            return PromiseUtilities.All(shuffleCompletedPromises).Chain(() =>
            {
                // After every step has resolved, _blurts itself is rotated with the opposite flag
                // from the one applied to the positions.
                _blurts.RotateElements(!forward);
                return Promise.Resolved();
            });
        }

        /// <summary>
        /// The target is skipped, so it does not look at itself. A null target passes a null
        /// Transform to every other blurt.
        /// </summary>
        public void MakeAllLookAt(IBlurtController targetBlurt, bool onlyUnplacedBlurts)
        {
            // GetUnplacedBlurts returns a List while _blurts is an array, and IList gives the
            // conditional one type that covers both.
            IList<IBlurtController> iterateableBlurts = onlyUnplacedBlurts ? GetUnplacedBlurts() : _blurts;
            foreach (var blurt in iterateableBlurts)
            {
                if (blurt != targetBlurt)
                {
                    blurt.LookAt(targetBlurt?.Transform);
                }
            }
        }

        #endregion
        
        #region Utility
        
        //-----------------------------------
        // Private
        //-----------------------------------
        
        /// <summary>
        /// Arguments only passed to the callback methods so it can re-publish an event with all provided data (i.e.
        /// so you may know which blurt sent the callback) without Drag exposing its Blurt's internals.
        /// </summary>
        /// <param name="sender"> The sender of the blurt's drag event.</param>
        /// <param name="args"> The event args to re-publish. </param>
        private void OnBlurtDragged(object sender, DraggableEventArgs args)
        {
            Dragged(sender, args);
        }
        
        /// <summary>
        /// Arguments only passed to the callback methods so it can re-publish an event with all provided data (i.e.
        /// so you may know which blurt sent the callback) without Blurt exposing its Model internals.
        /// </summary>
        /// <param name="sender"> The sender of the blurt's state change event.</param>
        /// <param name="args"> The event args to re-publish. </param>
        private void OnBlurtStateChanged(object sender, BlurtStateChangedArgs args)
        {
            BlurtStateChanged(sender, args);
        }
        
        private void SetupBlurtCallbacks()
        {
            foreach (var blurt in _blurts)
            {
                blurt.Dragged += OnBlurtDragged;
                blurt.StateChanged += OnBlurtStateChanged;
            }
        }
        
        #endregion
    }
}
