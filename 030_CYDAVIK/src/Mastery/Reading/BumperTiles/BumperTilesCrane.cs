/*
 * Moves a crane over cars, lifts each one onto a free attach node and animates a sway that follows
 * its sideways motion. CollectCar queues a car and, when no run is active or the last has
 * resolved, starts a promise sequence from CollectNextCar. That sequence moves the crane, tweens
 * the car up to a node, waits, then plays contact effects and advances _collectingIndex. OnUpdate,
 * registered for FixedUpdate in Init and removed in Dispose, turns horizontal motion into a sway
 * value. It feeds that value to the animator and applies a delayed copy to the attach rotations.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using UpdateType = CYDAVIK.Mastery.Reading.UpdateLoop.UpdateType;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public class BumperTilesCrane : MonoBehaviour
    {

		/// <summary>
		/// Local Y the crane snaps to above the first car before it moves onto it.
		/// </summary>
		private readonly float _hideY = 0.4f; 
        [Inject]
        private IBumperTilesAudioManager _audioManager;
        [Inject]
        private BumperTilesAudio _audioKeys;

        /// <summary>
        /// Parents for collected cars; the first one also carries the crane shadow created in Init.
        /// </summary>
        [SerializeField] List<Transform> _attachNodes = new List<Transform>();
        /// <summary>
        /// Rotated about Z each update by a Blend value from about 0.35 s earlier.
        /// </summary>
        [SerializeField] List<Transform> _attachRotations = new List<Transform>();

        [Inject] private IUpdateService _updateService;
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] IShadowFactory _shadowFactory;

        [SerializeField] Animator _animator;
        /// <summary>
        /// Cars are only ever added here; _collectingIndex selects the one being collected.
        /// </summary>
        List<BumperTilesCar> _carsToCollect = new List<BumperTilesCar>();
        IPromise _collectingCarsPromise;
        int _collectingIndex;
        readonly Vector3 _collectionOffset = new Vector3(0, 0.12f, 0.035f);
        /// <summary>
        /// Refilled from _attachNodes when a run starts; each collected car takes and removes the
        /// first entry.
        /// </summary>
        List<Transform> _availableNodes = new List<Transform>();
        float _swayDirection = -1;
        readonly float minIntensity = 0.025f;
        readonly float maxIntensity = 1f;


        public void Init()
        {
            _updateService.AddUpdateCallback(UpdateType.FixedUpdate, OnUpdate);

            // The shadow is switched on by hand rather than following the node's enable state.
            var shadow = _shadowFactory.Create(_attachNodes[0].gameObject, "Crane", true);
            shadow.AutoOnEnableOnDisable = false;
            shadow.IsEnabled = true;
        }

        public void SetAnimationTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        public IPromise WaitUntilDoneCollecting()
        {
            // Null until the first CollectCar call.
            return _collectingCarsPromise;
        }

        public void CollectCar(BumperTilesCar car)
        {
            car.IsDriving = false;
            _carsToCollect.Add(car);

            // Otherwise the car is only queued and no new sequence starts.
            if(_collectingCarsPromise == null || _collectingCarsPromise.State == PromiseState.Resolved)
            {
                _collectingCarsPromise = new Promise();
                _availableNodes.Clear();
                _availableNodes.AddRange(_attachNodes);
                _collectingCarsPromise = CollectNextCar();
            }
        }

        IPromise CollectNextCar()
        {
            // _collectingIndex rises only in the last step, so it still names this car throughout.
            var car = _carsToCollect[_collectingIndex];

            var sequence = new List<Func<IPromise>>();
            sequence.Add(() => {
                IPromise promise = new Promise();

                var targetPos = car.transform.localPosition + _collectionOffset;
                var ease = Ease.InOutQuad;
                // For the first car the crane jumps straight above it, and _prevXPos is reset so
                // OnUpdate sees no jump. It then descends with an overshooting ease and fires
                // "Down" 0.25 s later.
                if (_collectingIndex == 0) {

                    transform.localPosition = new Vector3(car.transform.localPosition.x, _hideY, car.transform.localPosition.z);
                    _prevXPos = transform.localPosition.x;
                    _movingDirection = 0;
                    ease = Ease.OutBack;
                    _waitPromiseService.Run(0.25f).Then(() => {
                        _animator.SetTrigger("Down");
                    });

                } else {

                    // Direction is 1 when the target lies at smaller x and -1 otherwise. If the
                    // current sway has the opposite sign, _resistance starts from that sway value.
                    _movingDirection = targetPos.x < transform.localPosition.x ? 1 : -1;

                    if(_movingDirection == -1 && _swayAmount > 0){
                        _resistance = _swayAmount;
                    }else if(_movingDirection == 1 && _swayAmount < 0){
                        _resistance = _swayAmount;
                    }
                }

                PlayCraneMoveSFX();
                // For the next 0.25 s OnUpdate treats the crane as being pulled and builds up
                // sway.
                _beingPulledTime = 0.25f;

                // Turns the next free node to face opposite the car's target direction.
                _availableNodes[0].localEulerAngles = new Vector3(0, car.TargetDirection.Rotation + 180, 0);

                transform.DOLocalMove(targetPos, 0.35f)
                    .SetEase(ease)
                    .OnComplete(() => 
                    {
						_movingDirection = 0;

                        promise.Resolve();
                    });

                return promise;
            });
            sequence.Add(() => {
                car.SetAnimTrigger("UpToMagnet");

                var carStartPos = car.transform.position;
                // percent runs from 1 to 0, placing the car at the node plus that fraction of its
                // starting offset. Because the node is read on every update, the car follows it;
                // at percent 0.5 the car is halfway there.
                var percent = 1f;
                var attachNode = _availableNodes[0];

                DOTween.To(() => percent,
                    x => percent = x,
                    0f, 0.35f)
                    .SetEase(Ease.InQuint)
                    .OnUpdate(() =>
                    {
                        var vec = carStartPos - attachNode.position;
                        car.transform.position = attachNode.position + vec * percent;
                    });

                // Parenting happens at once while the tween still writes world positions.
                car.transform.SetParent(_availableNodes[0]);
                car.LookingAtCamera = false;

                _availableNodes.RemoveAt(0);

                // Resolves without waiting for the tween; the next 0.3 s wait runs alongside it.
                return Promise.Resolved();
            });
            sequence.Add(() => _waitPromiseService.Run(0.3f));
            sequence.Add(() => {
                StopCraneSFX();
                _audioManager.Play(_audioKeys.SFX_CarPickUp, "");

                car.SetAnimTrigger("ContactMagnet");
                _animator.SetTrigger("Contact");
                _collectingIndex++;

                return _waitPromiseService.Run(0.2f);
            });

            return PromiseUtilities.Sequence(sequence);
        }

        /// <summary>
        /// Stops both move sounds, then plays whichever one is next in the alternation.
        /// </summary>
        void PlayCraneMoveSFX(){
            StopCraneSFX();

            if(_playSFX1){
                _audioManager.Play(_audioKeys.SFX_CraneMove1, "");
            }else{
                _audioManager.Play(_audioKeys.SFX_CraneMove2, "");
            }

            _playSFX1 = !_playSFX1; 
        }

        void StopCraneSFX(){
            _audioManager.Stop(_audioKeys.SFX_CraneMove1, "");
            _audioManager.Stop(_audioKeys.SFX_CraneMove2, "");
        }

        public void OnOutro(){
            transform.localPosition = new Vector3(0, 0, 0);;
        }

        float _movingDirection;
        bool _isPaused;
        float _prevXPos;
        float _swayAmount;
        float _swayAmountDeg;
        float _swayIntensity;

        float _resistance;

        List<BlendFrame> _pastBlendValues = new List<BlendFrame>();
        float _beingPulledTime;
        bool _playSFX1 = true;

        /// <summary>
        /// One Blend sample and the Time.time it was produced, kept so rotations can replay it
        /// later.
        /// </summary>
        struct BlendFrame{
            public float Time;
            public float Blend;
            public BlendFrame(float time, float blend)
            {
                Time = time;
                Blend = blend;
            }
        }

        void OnUpdate(float time)
        {
            // While paused _prevXPos is not updated either, so the first update after resuming
            // sees the whole x change.
            if(_isPaused) return;


            var locXDiff = transform.localPosition.x - _prevXPos;
            _prevXPos = transform.localPosition.x;


            // Counts down to zero; the upper bound is the current value, so it never grows here.
            _beingPulledTime = Mathf.Clamp(_beingPulledTime - Time.deltaTime, 0, _beingPulledTime);



            // Add swaying effects 
            if(_beingPulledTime > 0){
                // Intensity rises with speed. For example, locXDiff 0.01 with deltaTime 0.02 adds
                // 0.04, kept within 0.025 to 1.
                _swayIntensity = Mathf.Clamp(_swayIntensity + Time.deltaTime * 200 * Mathf.Abs(locXDiff), minIntensity, maxIntensity);
                _swayDirection = _movingDirection;

                _swayAmount = Mathf.Lerp(_swayAmount * 0.9f, _swayDirection, Time.deltaTime * 2.5f);
                _swayAmount = Mathf.Clamp(_swayAmount, -1, 1);
                // The clamp to [-1, 1] keeps Asin defined.
                _swayAmountDeg = Mathf.Asin(_swayAmount) * Mathf.Rad2Deg;

                _resistance = 0.6f;  
            }else{
                // Free swing: resistance eases toward 1 and the angle moves by up to 300 degrees
                // per second against _swayDirection. Its sine stays within [-1, 1], and intensity
                // decays by 0.2 per second.
                _resistance = Mathf.Lerp(_resistance, 1, Time.deltaTime * 3f);
                _swayAmountDeg = _swayAmountDeg - (Time.deltaTime * (300f * _resistance) * _swayDirection); 

                _swayAmount = Mathf.Sin(_swayAmountDeg * Mathf.Deg2Rad);
                _swayIntensity = Mathf.Clamp(_swayIntensity - Time.deltaTime * 0.2f, minIntensity, maxIntensity);
            }

            



            var sin = _swayAmount * _swayIntensity;

            _animator.SetFloat("Blend", sin);


            _pastBlendValues.Add(new BlendFrame(Time.time, sin));

            var dtime = 0.35f;
            // Finds the first sample within the last 0.35 s and applies the one before it, times
            // 50 degrees, then drops the older ones. With samples at 0.0, 0.2 and 0.4 at time 0.4,
            // sample 0.0 is applied (Blend 0.3 gives 15 degrees) and then removed. Nothing is
            // applied until a second sample falls in the window.
            for (var i = 0; i < _pastBlendValues.Count; i++)
            {
                if ((Time.time - _pastBlendValues[i].Time) <= dtime)
                {
                    var x = i - 1;
                    if (x >= 0)
                    {
                        foreach (var t in _attachRotations)
                        {
                            t.localEulerAngles = new Vector3(0, 0, _pastBlendValues[x].Blend * 50);
                        }
                        _pastBlendValues.RemoveRange(0, i);
                        break;
                    }
                }
            }
        }

        public void SetPause(bool paused)
        {
            _isPaused = paused;
        }

        public void Dispose()
        {
            _updateService.RemoveUpdateCallback(UpdateType.FixedUpdate, OnUpdate);
        }
    }
}
