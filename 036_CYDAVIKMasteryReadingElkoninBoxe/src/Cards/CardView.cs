/*
 * Unity view for a card. The injected transform is the root, and OnReady finds the sprite renderer
 * and text component at child paths from the model's ViewData, subscribes to state changes and
 * activates the card. Moves and rotations run on separate DOTween tweens so both can play at once.
 * Each returns a promise that is resolved when its tween finishes, or immediately when the
 * duration is approximately zero. A new call kills the previous tween of the same kind.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal class CardView: View<ICardModel>, ICardView
    {        
        [InjectReference]
        private Transform _transform;

        /// <summary>
        /// Same object as _gameObject, but read live from the transform, so it works before
        /// OnReady.
        /// </summary>
        public GameObject GameObject => _transform.gameObject; 
        
        public Vector3 Position
        {
            get => _transform.position;
            set => _transform.position = value;
        }
        public Quaternion Rotation
        {
            get => _transform.rotation;
            set => _transform.rotation = value;
        }
        public Sprite Sprite 
        { 
            get => _spriteRenderer.sprite; 
            set => _spriteRenderer.sprite = value; 
        }

        private GameObject _gameObject;
        private SpriteRenderer _spriteRenderer;
        private TextMeshProUGUI _textView;

        private Tween _moveTween;
        private Tween _rotateTween;

        public override void OnReady()
        {
            base.OnReady();
            
            _gameObject = _transform.gameObject;           
            
            _spriteRenderer = _transform.GetChild(Model.ViewData.SpritePath, true).GetComponent<SpriteRenderer>();
            
            Model.StateChanged += OnStateChanged;

            var textViewTransform = _transform.GetChild(Model.ViewData.TextPath, true);
            _textView = textViewTransform.GetComponent<TextMeshProUGUI>();
            
            _gameObject.SetActive(true);
        }
        
        /// <summary>
        /// worldPositionStays is true, so without the reset the card keeps its place in the world;
        /// with the reset it snaps to the parent's origin at unit scale and no local rotation.
        /// </summary>
        public void SetParent(Transform parent, bool resetPositionInParent)
        {
            _transform.SetParent(parent, true);
            
            if (resetPositionInParent)
            {
                _transform.localPosition = Vector3.zero;
                _transform.localScale = Vector3.one;
                _transform.localRotation = Quaternion.identity;
            }
        }

        private void OnStateChanged(object sender, CardStateChangedArgs args)
        {
            var state = args.State;
            // Every known state is accepted with no change to the view; an undefined value throws
            // ArgumentOutOfRangeException.
            switch (state)
            {
                case CardState.Hidden:
                    break;
                case CardState.SpriteVisible:                    
                    break;
                case CardState.FullyVisible:
                    break;
                case CardState.Completed:
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }

        public void SetText(string text)
        {
            _textView.text = text;
        }

        public IPromise JumpToPosition(Transform targetTransform, float jumpPower, float jumpDuration, bool isTutorial)
        {
            // In the tutorial the card is first parented to the target and reset, then still runs
            // the jump tween. Outside it, a zero duration only moves the position and leaves the
            // parent unchanged.
            if (isTutorial)
                SetParent(targetTransform, true);
            else
            {
                // Just set the card position directly, then resolve the promise
                if (MathUtilities.IsApproximately(jumpDuration, 0f))
                {
                    _transform.position = targetTransform.position;
                    return Promise.Resolved();
                }
            }
            
            var tweenCompleted = new Promise();

            if (_moveTween != null)
                _moveTween.Kill();
            
            // A single jump arc of height jumpPower to the target's world position at the time of
            // the call.
            _moveTween = _transform.DOJump(targetTransform.position, jumpPower, 1, jumpDuration)
                .OnComplete(() => OnTweenComplete(tweenCompleted));
                
            return tweenCompleted;
        }
        
        public IPromise RotateToValue(Quaternion finalRotation, float duration)
        {
            // Just set the card rotation directly, then resolve the promise
            if (MathUtilities.IsApproximately(duration, 0f))
            {
                _transform.rotation = finalRotation;
                return Promise.Resolved();
            }
            
            var tweenCompleted = new Promise();
            
            if (_rotateTween != null)
                _rotateTween.Kill();

            _rotateTween = _transform.DORotateQuaternion(finalRotation, duration)
                .OnComplete(() => OnTweenComplete(tweenCompleted));

            return tweenCompleted;
        }

        private static void OnTweenComplete(IPromise promise)
        {
            promise.Resolve();            
        }
        
        public void Destroy()
        {
            // Unity destroys the object at the end of the current frame, not immediately.
            Object.Destroy(_gameObject);            
        }
    }
}
