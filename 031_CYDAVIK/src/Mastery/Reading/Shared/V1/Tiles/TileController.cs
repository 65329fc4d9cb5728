/*
 * A controller that drives a tile through its model and view rather than as a component on the
 * object. Init stores the setup data and builds the shadow, walker, idle-animation controllers and
 * look-at controller on the view's root object. Setup adds drag and click input with optional
 * callbacks and then fills the model. Destroy unsubscribes from dragging, unregisters look-at, and
 * destroys the shadow object and the root object. Walking, jumping, rotating and animation calls
 * return promises, as in Tile, but without rigidbody handling.
 */
using System;
using System.Collections.Generic;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using DG.Tweening;
using UnityEngine;

// ReSharper disable AccessToModifiedClosure
namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public class TileController : Controller<ITileModel, ITileView>, ITileController
    {
        [Inject] private                IWaitPromiseService    _waitPromiseService;
        [Inject] private                IDraggableFactory      _draggableFactory;
        [Inject] private                IClickableFactory      _clickableFactory;
        [Inject] private                IShadowFactory         _shadowFactory;
        [Inject] private                IWalkerFactory         _walkerFactory;
        [Inject( "Tile" )] private      IRandomizedAnimationFactory _randomizedAnimationFactory;

        [Inject( "Tile" )] private ILookAtTargetFactory _lookAtFactory;
        [Inject] private ILookAtService _lookAtService;

        /// <summary>
        /// Set in Init and cleared in Destroy. Methods that read them throw if called before Init
        /// or after Destroy.
        /// </summary>
        protected TileSetupData _tileSetupData;
        protected PhonemeToTextData _phonemeTextData;
        protected BlendData _phonemeBlendData;
        protected BlendData _wordBlendData;
        protected WalkStyle _leftWalkStyle;
        protected WalkStyle _rightWalkStyle;

        private ILookAtTargetController _lookAtTargetController;

        private IAnimatedTextureController _animatedTextureController;
        private IShadowController          _shadowController;
        private IWalkerController          _walkerController;

        /// <summary>
        /// Starts empty so Destroy can clear it even without Init. Init replaces it with the
        /// factory's list.
        /// </summary>
        protected List<IRandomAnimationController> _randomAnimationControllers = new List<IRandomAnimationController>();

        private IDraggableController _draggable;
        /// <summary>
        /// Optional callbacks passed to Setup. A null callback means that input event is ignored.
        /// </summary>
        private Action<ITileController, DraggableEventArgs> _dragAction;
        private Action<ITileController, ClickableEventArgs> _buttonClickAction;
        private Action<ITileController, ClickableEventArgs> _buttonUpAction;
        private Action<ITileController, ClickableEventArgs> _buttonDownAction;
        private IClickableController _clickable;

        private Tween _rotateTween;
        private Tween _jumpTween;

        /// <summary>
        /// tileSize goes to the model's size overload. walkStyles needs at least two entries: 0 is
        /// the left style and initial walker style, and 1 is the right style. Unlike Tile.Init,
        /// this does not change the idle controllers' IsEnabled. OnDragged uses the walker, so Init
        /// must run before a drag can arrive.
        /// </summary>
        public void Init( int tileSize, TileSetupData data, string tileGameData, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, BlendData wordBlendData, WalkStyle[] walkStyles )
        {
            Model.SetupModel( tileSize );
            _tileSetupData = data;
            _phonemeTextData = phonemeToTextData;
            _phonemeBlendData = phonemeBlendData;
            _wordBlendData = wordBlendData;

            SetShadow( new ShadowModel( _tileSetupData.ShadowViewData ) );

            IWalkerModel model = new WalkerModel( 0f, walkStyles[ 0 ], _tileSetupData.AnimatorPath );
            _walkerController = _walkerFactory.Create( View.RootObject, model );

            _leftWalkStyle = walkStyles[ 0 ];
            _rightWalkStyle = walkStyles[ 1 ];

            List<IRandomAnimationController> randomAnimationControllers = _randomizedAnimationFactory.Create( View.RootObject, _tileSetupData.AnimatorPath );
            _randomAnimationControllers = randomAnimationControllers;

            _lookAtTargetController = _lookAtFactory.Create( View.RootObject );
            _lookAtTargetController.Init( View.RootObject.transform );
            _lookAtTargetController.IsEnabled = false;
        }

        /// <summary>
        /// The shadow is built on the view's BackSideParent object.
        /// </summary>
        private void SetShadow( ShadowModel shadowModel )
        {
            IShadowController shadow = _shadowFactory.Create( View.BackSideParent.gameObject, shadowModel, false );
            shadow.IsEnabled = true;

            _shadowController = shadow;
        }

        /// <summary>
        /// Each call creates and subscribes a new draggable and clickable on the root object. The
        /// model receives its value, sound, index, interactable flag and tag only after the input
        /// handlers are in place.
        /// </summary>
        public void Setup( string tileValue, string soundId, int index, bool interactable, string analyticsTag, Action<ITileController, DraggableEventArgs> dragAction = null, Action<ITileController, ClickableEventArgs> buttonClickAction = null, Action<ITileController, ClickableEventArgs> buttonDownAction = null, Action<ITileController, ClickableEventArgs> buttonUpAction = null )
        {
            _draggable = _draggableFactory.CreateDefault( View.RootObject );
            _draggable.Dragged += OnDragged;
            _dragAction = dragAction;

            _clickable = _clickableFactory.CreateDefault( View.RootObject );
            _clickable.ButtonClicked += OnButtonClicked;
            _clickable.ButtonDown += OnButtonDown;
            _clickable.ButtonUp += OnButtonUp;
            _buttonClickAction = buttonClickAction;
            _buttonDownAction = buttonDownAction;
            _buttonUpAction = buttonUpAction;
            Model.SetupModel( tileValue, soundId, index, interactable, analyticsTag );
        }

        /// <summary>
        /// Look-at is disabled and unregistered before its reference is dropped, so the service no
        /// longer holds it. The shadow's object is destroyed separately, before the root object.
        /// Unity carries out GameObject.Destroy at the end of the frame, so the objects stay
        /// visible until then.
        /// </summary>
        public void Destroy()
        {
            _tileSetupData = null;
            _phonemeTextData = null;
            _phonemeBlendData = null;
            _wordBlendData = null;
            _leftWalkStyle = null;
            _rightWalkStyle = null;
            _walkerController = null;
            
            _randomAnimationControllers?.Clear();
            _randomAnimationControllers = null;
            if( _lookAtTargetController != null ) {
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer( _lookAtTargetController );
            }
            _lookAtTargetController = null;

            if( _draggable != null ) { 
                _draggable.Dragged -= OnDragged;
                _draggable = null;
            }

            if( _shadowController != null ) {
                GameObject.Destroy( _shadowController.View.ShadowTransform.gameObject );
                _shadowController = null;
            }

            GameObject.Destroy( View.RootObject );
        }

        /// <summary>
        /// Only the single body renderer exposed by the view changes.
        /// </summary>
        public void SetMaterial( Material material )
        {
            View.TileBodyMeshRenderer.material = material;
        }

        public void SetAnimatedTextureController( IAnimatedTextureController animatedTextureController )
        {
            _animatedTextureController = animatedTextureController;
            _animatedTextureController.Run();
        }

        public IPromise PlayExpression( string expressionTrigger, float waitTime = 0 )
        {
            View.TileAnimator.SetTrigger( expressionTrigger );
            return _waitPromiseService.Run( waitTime );
        }

        /// <summary>
        /// A null target disables the look-at controller and unregisters it from the service. Any
        /// other target is stored, enabled and registered.
        /// </summary>
        public void LookAt( Transform transform )
        {
            if ( transform == null )
            {
                _lookAtTargetController.IsEnabled = false;
                _lookAtService.RemoveViewer( _lookAtTargetController );
                return;
            }

            _lookAtTargetController.TargetTransform = transform;
            _lookAtTargetController.IsEnabled = true;
            _lookAtService.AddViewer( _lookAtTargetController );
        }

        /// <summary>
        /// Clearing earlier completion listeners means only this call's promise is resolved when
        /// the walk ends. No physics state is touched here.
        /// </summary>
        public IPromise WalkToTarget( Vector3 target, bool shouldUseSafePhysicsSurface = true, bool shouldWalkLeft = true )
        {
            _walkerController.Stop();
            _walkerController.Model.SetWalkStyle( shouldWalkLeft ? _leftWalkStyle : _rightWalkStyle );
            _walkerController.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            _walkerController.TargetPosition = target;

            IPromise walkPromise = new Promise();
            _walkerController.ResetWalkCompletedListeners();
            _walkerController.WalkCompleted += ( a, b ) => walkPromise.Resolve();
            _walkerController.Start( false );

            return walkPromise;
        }

        /// <summary>
        /// Tweens the root object's transform. A running jump is killed first, and the killed tween
        /// does not resolve its promise. The height difference is read before the new tween moves
        /// anything.
        /// </summary>
        public IPromise JumpToPosition( Vector3 position, float jumpPower, float jumpDuration )
        {
            IPromise tweenCompleted = new Promise();

            if ( _jumpTween != null )
            {
                _jumpTween.Kill();
            }

            Transform currentTransform = View.RootObject.transform;

            _jumpTween = currentTransform
                .DOJump( position, jumpPower, 1, jumpDuration );

            SetJumpEase( _jumpTween, ( position - currentTransform.position ).y );

            _jumpTween.OnComplete( () => OnTweenComplete( tweenCompleted ) );

            return tweenCompleted;
        }

        private void OnTweenComplete( IPromise promise )
        {
            promise.Resolve();
        }

        private void SetJumpEase( Tween jumpTween, float verticalDisplacement )
        {
            if ( Mathf.Abs( verticalDisplacement ) < 0.005f )
            {
                jumpTween.SetEase( Ease.OutCubic );
                return;
            }

            jumpTween.SetEase( Ease.OutCubic );
        }

        /// <summary>
        /// Kills any running rotation, then tweens the root transform to finalRotation. The new
        /// promise resolves when that tween completes.
        /// </summary>
        public IPromise RotateToValue( Quaternion finalRotation, float duration )
        {
            IPromise tweenCompleted = new Promise();

            if ( _rotateTween != null )
            {
                _rotateTween.Kill();
            }

            Transform currentTransform = View.RootObject.transform;
            
            _rotateTween = currentTransform
                .DORotateQuaternion( finalRotation, duration )
                .OnComplete( () => OnTweenComplete( tweenCompleted ) );

            return tweenCompleted;
        }

        /// <summary>
        /// The blend value is written before the trigger fires. The promise resolves after a fixed
        /// 0.5 s, not when the animation ends.
        /// </summary>
        public IPromise PlayPhonemeAnimation( string phoneme )
        {
            int value = _phonemeBlendData.GetPhonemeBlendValue( phoneme );
            Animator animator = View.TileAnimator;
            animator.SetFloat( _tileSetupData.BlendParam, value );
            animator.SetTrigger( _tileSetupData.PhonemeTrigger );
            return _waitPromiseService.Run( 0.5f );
        }

        /// <summary>
        /// Uses the word blend table and trigger, and waits a fixed 1 s.
        /// </summary>
        public IPromise PlayWordAnimation( string word )
        {
            int value = _wordBlendData.GetPhonemeBlendValue( word );
            Animator animator = View.TileAnimator;
            animator.SetFloat( _tileSetupData.BlendParam, value );
            animator.SetTrigger( _tileSetupData.WordTrigger );
            return _waitPromiseService.Run( 1f );
        }

        /// <summary>
        /// Returns null before Init or after Destroy.
        /// </summary>
        public IShadowController GetTileShadow()
        {
            return _shadowController;
        }

        /// <summary>
        /// Stops walking so a drag takes over movement, then calls the drag callback if Setup was
        /// given one.
        /// </summary>
        private void OnDragged( object sender, DraggableEventArgs args )
        {
            _walkerController.Stop();
            if( _dragAction != null ) { _dragAction( this, args ); }
        }

        /// <summary>
        /// Each click handler forwards to its callback only if one was supplied, with this
        /// controller as the first argument.
        /// </summary>
        private void OnButtonClicked( object sender, ClickableEventArgs args )
        {
            if( _buttonClickAction != null ) { _buttonClickAction( this, args ); }
        }

        private void OnButtonDown( object sender, ClickableEventArgs args )
        {
            if( _buttonDownAction != null ) { _buttonDownAction( this, args ); }
        }
        
        private void OnButtonUp( object sender, ClickableEventArgs args )
        {
            if( _buttonUpAction != null ) { _buttonUpAction( this, args ); }
        }
    }
}
