using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Events;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using UnityEngine;
 
namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    /// <summary>
    /// Drives the hand's pulse, tap and drag animations through DOTween; each show or movement is
    /// represented by a promise that is cancelled when a newer one starts.
    /// </summary>
    public class HelpingHandView : View, IHelpingHandView
    {

        private static readonly Vector3 _pulseMaxScale = new Vector3(1.2f, 1.2f, 1f);
        private static readonly Vector3 _pulseMinScale = new Vector3(0.8f, 0.8f, 1f);

        /// <summary>
        /// Bulge, shrink and revert add up to this total (0.16 + 0.08 + 0.08 = 0.32); it is also
        /// reused as the shrink-to-zero time when hiding.
        /// </summary>
        private const float _pulseTotalDuration = 0.32f;        // One pulse
        private const float _pulseBulgeDuration = 0.16f;        // BULGING - progressing from default to maxScale
        private const float _pulseShrinkDuration = 0.08f;       // SHRINKING - progressing from maxScale to minScale
        private const float _pulseRevertDuration = 0.08f;       // REVERTING - progressing from minScale to default
        private const float _pulseWaitDuration = 1.1800001f;    // WAIT - wait after each pulse


        /// <summary>
        /// The child's local position: the pivot sits at the parent, so the fingertip, not the
        /// sprite centre, lands on the target point.
        /// </summary>
        private static readonly Vector3 _defaultOffset = new Vector3(0.0608f, -0.0329f, -0.0219f);
        private static readonly Vector3 _defaultScale = new Vector3(1f, 1f, 1f);

        private Vector3 _offset;
        private Vector3 _scaleOffset;

        private IPromise _movementPromise;
        private IPromise _popPromise;

        private bool _showHideFlag;

        [InjectReference("Camera")]
        public Camera Camera { get; private set; }

        public HelpingHandAnimationManager AnimationManager { get; set; }
        public HelpingHandShadow ShadowManager { get; set; }

        [InjectReference] 
        private GameObject _gameObject;

        private Transform _handTransform;
        private Transform _offsetTransform;

        public override void OnReady()
        {
            base.OnReady();
            
            _handTransform = _gameObject.transform;

            // The hand has a child that holds the offset position so that the gesture can pivot around a point
            // This child has to be offset so that it "balances" in the parent's transform, which is the pivot point 
            _offsetTransform = _handTransform.GetChild(0);
            
            ResetPointOffset();
            ResetScaleOffset();
            // The hand is kept across scene loads; only Dispose destroys it.
            Object.DontDestroyOnLoad(_gameObject);
        }

        public void SetPointOffset(Vector3 offset)
        {
            _offset = offset;
            _offsetTransform.localPosition = _offset;
        }

        public void ResetPointOffset()
        {
            SetPointOffset(_defaultOffset);
        }

        public void OverrideRotation(float degreesAroundZ)
        {
            _handTransform.localRotation = Quaternion.Euler(0, 0, degreesAroundZ);
        }

        public void ResetRotation()
        {
            _handTransform.localRotation = Quaternion.identity;
        }

        public void SetScaleOffset(Vector3 scale)
        {
            _scaleOffset = scale;
            // Scale goes to zero and the object is deactivated so the new scale only takes effect
            // through the next pulse, which grows from zero.
            _handTransform.localScale = Vector3.zero;
            _gameObject.SetActive(false);
        }
        
        public void ResetScaleOffset()
        {
            SetScaleOffset(_defaultScale);
        }

        public IPromise Show(bool continuePulsing)
        {
            // Shows the hand where it already stands, without moving it.
            return Show(_handTransform.position, continuePulsing);
        }

        /// <summary>
        /// Shows the helping hand in the current animation state.
        /// </summary>
        /// <param name="continuePulsing">
        /// Should the hand continue pulsing after the show concludes?
        /// Note that in case you choose <paramref name="continuePulsing"/> = <c>true</c> then you must initiate the pulse animation yourself.
        /// </param>
        /// <param name="worldPoint"></param>
        /// <returns></returns>
        public IPromise Show(Vector3 worldPoint, bool continuePulsing)
        {
            // Set before anything else so that a pending hide callback sees it and does not
            // deactivate the hand again.
            _showHideFlag = true;
            
            _gameObject.SetActive(true);

            // A second show cancels the first one, so its promise fails with
            // PromiseCanceledException instead of resolving.
            if (_popPromise != null)
                _popPromise.RequestCancel();

            ShadowManager.Initialize();

            _handTransform.position = worldPoint;

            // Pulse steps: bulge to 1.2x, shrink to 0.8x, then return to the scale offset, all
            // multiplied per axis by the scale offset. With an offset of (2, 2, 1) the peak is
            // (2.4, 2.4, 1).
            Sequence pulseSequence = DOTween.Sequence();

            if (!continuePulsing)
            {
                pulseSequence.AppendCallback(() =>
                {
                    AnimationManager.PlayGesture(HelpingHandAnimationManager.Gesture.Point);
                });
            }

            pulseSequence.Append(_handTransform.DOScale(Vector3.Scale(_pulseMaxScale, _scaleOffset), _pulseBulgeDuration).SetEase(Ease.OutQuad))
                .Append(_handTransform.DOScale(Vector3.Scale(_pulseMinScale, _scaleOffset), _pulseShrinkDuration).SetEase(Ease.OutQuad))
                .Append(_handTransform.DOScale(_scaleOffset, _pulseRevertDuration).SetEase(Ease.OutQuad))
                .AppendCallback(ResetHandScale);
            
            if (continuePulsing)
            {
                pulseSequence.AppendCallback(() =>
                {
                    AnimationManager.PlayGesture(HelpingHandAnimationManager.Gesture.Tap);
                });
            }

            pulseSequence.Play();
   
            _popPromise = new Promise();

            //the show might be cancelled by the promise (ex. de-activating the GameDecorator load promise)
            _popPromise.CancelRequested += (a, b) =>
            {
                // The sequence is killed here without completing, so OnComplete never runs and the
                // promise is settled only by the Fail call below.
                pulseSequence.Kill();

                if (_popPromise != null && _popPromise.State == PromiseState.Pending)
                {
                    _popPromise.Fail(new PromiseCanceledException());
                }

                _handTransform.DOKill();
                _popPromise = null;
            };

            pulseSequence.OnComplete(() =>
            {
                if (_popPromise != null && _popPromise.State == PromiseState.Pending)
                {
                    _popPromise.Resolve();
                }

                // Stops any other tween on the transform, for example a hide shrink that is still
                // running.
                _handTransform.DOKill();
                _popPromise = null;
            });

            return _popPromise;
        }

        public IPromise Hide()
        {
            StopAllMovement();
            HideHandGameObject();

            // Resolves at once, so callers are not made to wait for the shrink animation that has
            // only just started.
            return Promise.Resolved();
        }
        
        private void ResetHandScale()
        {
            _handTransform.localScale = _scaleOffset;
            _gameObject.SetActive(true);
        }
        
        private void HideHandGameObject()
        {
            if (_gameObject.activeSelf)
            {
                _showHideFlag = false;
                AnimationManager.StopGestures();
                    
                // The shrink can be overtaken by a Show during its 0.32 s; the flag check then
                // keeps a shown hand from being switched off.
                _handTransform.DOScale(Vector3.zero, _pulseTotalDuration).OnComplete(() =>
                {
                    if (!_showHideFlag)
                        _gameObject.SetActive(false); 
                });
            }
        }

        /// <summary>
        /// Using the initial or last point, move the hand to a certain point. continuePulsing is set to true by default because it's supposed to be part of a loop.
        /// </summary>
        public IPromise TweenTo(Vector3 toWorldPoint, float duration, bool isLooping)
        {
            return TweenFromTo(_handTransform.position, toWorldPoint, duration, isLooping, true);
        }

        /// <summary>
        /// Smoothly transitions from an initial world point to a target world point.
        /// Execution pattern :
        /// 1. After being moved to the current point, scale the hand a few extra times to signal to the player to interact.
        /// 2. Go through the OnStart event.
        /// 3. Wait before initial move, which only happens once. (See the last OnStart event)
        /// 4. Change the current point to the "from" point.
        /// 5. Then, scale the hand a few times if it continues to pulse during the full gesture. Parameterized by the continuePulsing boolean, in case the showHand is already called with the pulse.
        /// 6. Set animation to drag based on the if the Show method has pulsed prior.
        /// 7. Wait before the OnComplete event. 
        /// 8. Move the point again to the last point.
        /// 9. Wait again.
        /// 10. Check if looping, if yes, then update to the IsLooping variable. Otherwise, hide hand through Hide method.
        /// </summary>
        /// <param name="fromWorldPoint"></param>
        /// <param name="toWorldPoint"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public IPromise TweenFromTo(Vector3 fromWorldPoint, Vector3 toWorldPoint, float duration, bool isLooping, bool continuePulsing)
        {
            // Activated before StopAllMovement, because that call and Show run tweens on this
            // object's transform.
            _gameObject.SetActive(true);
            StopAllMovement();
            
            Sequence moveSequence = DOTween.Sequence();
            moveSequence.SetUpdate(UpdateType.Late);

            // Starts a fresh pop and cancels any earlier one, since StopAllMovement has already
            // cancelled the promises.
            Show(false);

            moveSequence.AppendCallback(() =>
            {
                _handTransform.position = fromWorldPoint;
            });
            
            // The optional pulse is added while the sequence is built, so it plays in order
            // before the drag gesture starts.
            if (continuePulsing)
            {
                moveSequence.Append(_handTransform.DOScale(Vector3.Scale(_pulseMaxScale,  _scaleOffset), _pulseBulgeDuration).SetEase(Ease.OutQuad))
                    .Append(_handTransform.DOScale(Vector3.Scale(_pulseMinScale, _scaleOffset), _pulseShrinkDuration).SetEase(Ease.OutQuad))
                    .Append(_handTransform.DOScale(_scaleOffset, _pulseRevertDuration).SetEase(Ease.OutQuad))
                    .AppendCallback(ResetHandScale);
            }

            moveSequence.AppendCallback(() =>
            {
                AnimationManager.PlayGesture(HelpingHandAnimationManager.Gesture.Drag);
            });
            
            // Gives the show pulse and the drag gesture time to settle before the move. When
            // looping, this wait is repeated on every pass.
            moveSequence.AppendInterval(1.4200001f);

            moveSequence.AppendCallback(() =>
            {
                Vector3 localToWorldPoint = toWorldPoint;
                // This DOMove is a separate tween, not part of moveSequence. The interval below
                // only waits for it, with an extra 0.1 s.
                _handTransform.DOMove(localToWorldPoint, duration).SetEase(Ease.OutQuad);
            });

            moveSequence.AppendInterval(duration + 0.1f);   //New delay to account for latest Drag in the beginning

            if (isLooping)
            {
                // Loops forever (-1), so OnComplete never fires and the promise only ends through
                // cancellation.
                moveSequence.SetLoops(-1);
            }
            else
            {
                moveSequence.AppendCallback(() =>
                {
                    // The promise is held aside during Hide so that OnComplete can resolve it.
                    IPromise movementPromise = _movementPromise;
                    _movementPromise = null;
                    Hide();
                    _movementPromise = movementPromise;
                });
            }

            _movementPromise = new Promise();

            _movementPromise.CancelRequested += (a, b) =>
            {
                moveSequence.Kill();
                _handTransform.DOKill();

                if (_movementPromise != null && _movementPromise.State == PromiseState.Pending)
                {
                    _movementPromise.Fail(new PromiseCanceledException());
                }

                _movementPromise = null;
            };
            
            moveSequence.OnComplete(() =>
            {
                //noOp promise for synchronicity in Proof of Concept
                if (_movementPromise != null && _movementPromise.State == PromiseState.Pending)
                {
                    _movementPromise.Resolve();
                }

                _movementPromise = null;
            });

            return _movementPromise;
        }

        /// <summary>
        /// Direct comparisons of existing point positions.
        /// </summary>
        /// <param name="pointList"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        public IPromise TweenMultiplePoints(List<Vector3> pointList, float duration, bool isLooping)
        {
            // Fewer than two points cannot form a path; this resolves at once without showing the
            // hand.
            if (pointList.Count < 2)
            {
                Debug.LogError("You must have at least 2 poitns!");
                return Promise.Resolved();
            }
            
            _gameObject.SetActive(true);
            
            // Calculate each of the distance from each word based on scale, and then get the duration
            // Get the duration based on the specific scale of each distance divided 
            List<float> durationList = new List<float>();
            List<float> actualDistanceList =  new List<float>();
            float totalDistance = 0;
            
            // Each segment's share of the duration is proportional to its length. For lengths 1
            // and 3 with a duration of 2, the segments take 0.5 and 1.5.
            for (int i = 1; i < pointList.Count; i++)
            {
                float distance = Vector3.Distance(pointList[i-1], pointList[i]);
                actualDistanceList.Add(distance);
                totalDistance += distance;
            }

            for(int i = 0; i < actualDistanceList.Count; i++)
            {
                // If every point is the same, totalDistance is 0 and each duration comes out as
                // NaN.
                durationList.Add((actualDistanceList[i] / totalDistance) * duration);
            }
            
            // Runs after the distances are computed but before the new sequence is built, so the
            // old movement stops right before the replacement starts.
            StopAllMovement();

            Sequence moveSequence = DOTween.Sequence();
            moveSequence.SetUpdate(UpdateType.Late);
            
            moveSequence.AppendCallback(() =>
            {
                _handTransform.position = pointList[0];
            });

            moveSequence.AppendCallback(() =>
            {
                // Show is called inside the callback, after the position is set, so the pulse
                // plays at the first point. The pop is also restarted on every loop.
                Show(false);
                
                AnimationManager.PlayGesture(HelpingHandAnimationManager.Gesture.Drag);
            });
            
            moveSequence.AppendInterval(1.4200001f);

            // Run through the list of QuickSequence of points, starting with 1 for the current point (since the formula below starts with subtracting one)
            // We do this, so that we don't have to have subtraction with 1 in each iteration to check actualWord
            for (int i = 1; i < pointList.Count; i++)
            {
                // Segment i moves from point i-1 to point i, using the duration computed for that
                // segment.
                moveSequence.Append(_handTransform.DOMove(pointList[i], durationList[i-1]).SetEase(Ease.OutQuad));
            }
            
            if (isLooping)
            {
                moveSequence.SetLoops(-1);
            }
            else
            {
                moveSequence.AppendCallback(() =>
                {
                    // The promise is held aside during Hide so that OnComplete can resolve it.
                    IPromise movementPromise = _movementPromise;
                    _movementPromise = null;
                    Hide();
                    _movementPromise = movementPromise;
                });
            }
            
            _movementPromise = new Promise();

            _movementPromise.CancelRequested += (a, b) =>
            {
                moveSequence.Kill();
                _handTransform.DOKill();

                if (_movementPromise != null && _movementPromise.State == PromiseState.Pending)
                {
                    _movementPromise.Fail(new PromiseCanceledException());
                }

                _movementPromise = null;
            };

            moveSequence.OnComplete(() =>
            {
                //noOp promise for synchronicity in Proof of Concept
                if (_movementPromise != null && _movementPromise.State == PromiseState.Pending)
                {
                    _movementPromise.Resolve();
                }

                _movementPromise = null;
            });

            return _movementPromise;
        }

        public void StopAllMovement()
        {
            AnimationManager.StopGestures();

            //the show might be cancelled by the promise (ex. de-activating the GameDecorator load promise)
            if (_movementPromise != null)
                _movementPromise.RequestCancel();

            if (_popPromise != null)
                _popPromise.RequestCancel();

            // Also kills the scale and move tweens that are not tracked by either promise.
            _handTransform.DOKill();
        }

        public void Dispose()
        {
            Object.Destroy(_gameObject);
        }

        public void Pause()
        {
            AnimationManager.Pause();
        }

        public void Resume()
        {
            AnimationManager.Resume();
        }
    }
}
