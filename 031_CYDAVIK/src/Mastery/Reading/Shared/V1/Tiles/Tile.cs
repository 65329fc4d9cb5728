/*
 * A tile game object that builds its drag, shadow, walking, idle-animation and look-at helpers
 * from injected factories in Init, then offers actions that return promises: walking, jumping,
 * rotating and animator expressions. Almost every member reads state that Init sets (Data,
 * Animator, Draggable, Walker), so Init has to run first. Physics follows a tracked flag: a walk
 * switches the rigidbody to kinematic without updating the flag, and the tracked value is put back
 * when the walk completes. The jump and rotation tweens are kept in fields so that starting a new
 * one kills the previous one.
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
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using Vector3 = UnityEngine.Vector3;

// ReSharper disable Unity.InefficientPropertyAccess
// ReSharper disable RedundantDefaultMemberInitializer
namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    public class Tile : MonoBehaviour, ITile
    {
        public enum Size
        {
            Small,
            Medium,
            Large
        }

        [Inject] private IWaitPromiseService    _waitPromiseService;
        [Inject] private IDraggableFactory      _draggableFactory;
        [Inject] private IShadowFactory         _shadowFactory;
        [Inject] private IWalkerFactory         _walkerFactory;
        [Inject( "Tile" )] private IRandomizedAnimationFactory _randomizedAnimationFactory;

        [Inject( "Tile" )] private ILookAtTargetFactory _lookAtFactory;
        [Inject] private ILookAtService _lookAtService;
        private          Rigidbody      _rigidbody;

        protected IDraggableController Draggable { get; set; }
        protected IWalkerController    Walker    { get; set; }
        protected Animator             Animator  { get; private set; }

        protected TileSetupData Data     { get; private set; }
        protected PhonemeToTextData PhonemeTextData { get; set; }
        protected BlendData PhonemeBlendData { get; set; }
        protected BlendData WordBlendData { get; set; }
        protected WalkStyle LeftWalkStyle { get; set; }
        protected WalkStyle RightWalkStyle { get; set; }
        /// <summary>
        /// Holds the last state passed to SetRigidBodyEnabled with tracking on. Untracked changes,
        /// such as the one made for a walk, leave it alone so it can be restored afterwards.
        /// </summary>
        public bool LastTrackedRigidBodyEnabledState { get; private set; }

        public List<IRandomAnimationController> RandomAnimationControllers { get; set; }

        public IShadowController Shadow { get; set; }
        /// <summary>
        /// Returns the shadow-owner child found in Init, not the tile's root transform.
        /// </summary>
        public Transform         Transform => ShadowOwnerTransform;
        public Transform ShadowOwnerTransform { get; private set; }

        /// <summary>
        /// Draggable only exists after Init, so this property throws before Init has run.
        /// </summary>
        public bool   IsDraggableEnabled
        {
            get => Draggable.IsEnabled;
            set => Draggable.IsEnabled = value;
        }

        /// <summary>
        /// The getter reports the tracked flag, not the rigidbody's current isKinematic value.
        /// </summary>
        public bool IsRigidBodyEnabled
        {
            get => LastTrackedRigidBodyEnabledState;
            set => SetRigidBodyEnabled( value );
        }

        private ILookAtTargetController _lookAtTargetController;

        public Vector3 RootPosition
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// CenterOffsetFromRoot comes from the setup data, so this needs Init. Example: root at
        /// (1,0,0) with offset (0,0.5,0) gives (1,0.5,0).
        /// </summary>
        public Vector3 CenterPosition => transform.position + Data.CenterOffsetFromRoot;

        public string SoundId { get; set; }

        private int _celebrationGroupSize      = 0;
        private int _animatorLinkPosition      = 0;
        private int _animatorVersionParam      = 0;
        /// <summary>
        /// The setter writes the int to the animator as a float under Data.LinkPositionKey, then
        /// caches it so the getter does not read back from the animator.
        /// </summary>
        public  int AnimatorLinkPosition
        {
            get => _animatorLinkPosition;
            set
            {
                Animator.SetFloat( Data.LinkPositionKey, value );
                _animatorLinkPosition = value;
            }
        }

        public int AnimatorVersionParam
        {
            get => _animatorVersionParam;
            set
            {
                Animator.SetFloat( Data.VersionParam, value );
                _animatorVersionParam = value;
            }
        }

        private          bool         _areIdleBreaksEnabled = false;
        /// <summary>
        /// The getter returns the tracked flag. The setter goes through SetRandomAnimationsEnabled,
        /// which records the value and applies it to every random animation controller.
        /// </summary>
        public bool AreIdleBreaksEnabled
        {
            get => _areIdleBreaksEnabled;
            set => SetRandomAnimationsEnabled( value );
        }

        private Tween _rotateTween;
        private Tween _jumpTween;

        private IAnimatedTextureController _animatedTextureController;

        public event DraggableEventHandler Dragged;

        /// <summary>
        /// walkStyles needs at least two entries: index 0 is the left style and the walker's
        /// initial style, and index 1 is the right style. ShadowOwnerTransform must be found before
        /// SetShadow, and RandomAnimationControllers must be assigned before AreIdleBreaksEnabled
        /// is set.
        /// </summary>
        public virtual void Init( TileSetupData data, string tileGameData, PhonemeToTextData phonemeToTextData, BlendData phonemeBlendData, BlendData wordBlendData, WalkStyle[] walkStyles )
        {
            // Replaces any existing subscribers with an empty handler, so OnDragged can raise
            // Dragged without a null check.
            Dragged = ( a, b ) => {};
            Data = data;
            PhonemeTextData = phonemeToTextData;
            PhonemeBlendData = phonemeBlendData;
            WordBlendData = wordBlendData;

            Draggable = _draggableFactory.CreateDefault( gameObject );
            Draggable.Dragged += OnDragged;

            ShadowOwnerTransform = TransformUtilities.GetChild( transform, data.ShadowOwnerPath, true );
            SetShadow( new ShadowModel( Data.ShadowViewData ) );

            IWalkerModel model = new WalkerModel( 0f, walkStyles[ 0 ], Data.AnimatorPath );
            Walker = _walkerFactory.Create( gameObject, model );

            LeftWalkStyle = walkStyles[ 0 ];
            RightWalkStyle = walkStyles[ 1 ];

            Animator = TransformUtilities.GetOrAddComponentInChild<Animator>( transform, Data.AnimatorPath );

            List<IRandomAnimationController> randomAnimationControllers = _randomizedAnimationFactory.Create( gameObject, Data.AnimatorPath );
            RandomAnimationControllers = randomAnimationControllers;
            // Routed through the property, so every idle-break controller is enabled and the flag
            // is tracked.
            AreIdleBreaksEnabled = true;

            _lookAtTargetController = _lookAtFactory.Create( gameObject );
            _lookAtTargetController.Init( transform );
            // Look-at stays off until LookAt is given a target.
            _lookAtTargetController.IsEnabled = false;
        }

        public void SetAnimatedTextureController( IAnimatedTextureController animatedTextureController )
        {
            _animatedTextureController = animatedTextureController;
            _animatedTextureController.Run();
        }

        /// <summary>
        /// Changes the rigidbody only if one is set. Passing toTrack false changes physics
        /// temporarily. Example: IsRigidBodyEnabled = true, then WalkToTarget makes the body
        /// kinematic untracked, and OnWalkCompleted restores true, which sets isKinematic back to
        /// false.
        /// </summary>
        public void SetRigidBodyEnabled( bool toEnable, bool toTrack = true ) {
            if ( _rigidbody != null )
            {
                _rigidbody.isKinematic = !toEnable;
            }

            if ( toTrack )
            {
                LastTrackedRigidBodyEnabledState = toEnable;
            }
        }

        /// <summary>
        /// A null target disables the look-at controller and unregisters it from the service. Any
        /// other target is stored, enabled and registered, and this happens on every call.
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
        /// The shadow is attached to the shadow-owner child rather than to the root object.
        /// </summary>
        private void SetShadow( ShadowModel shadowModel )
        {
            GameObject shadowOwner = ShadowOwnerTransform.gameObject;
            IShadowController shadow = _shadowFactory.Create( shadowOwner, shadowModel, false );
            shadow.IsEnabled = true;

            Shadow = shadow;
        }

        /// <summary>
        /// The promise resolves after waitTime, which defaults to 0, through the wait service. It
        /// does not wait for the animation itself to finish.
        /// </summary>
        public IPromise PlayExpression( string expressionTrigger, float waitTime = 0 )
        {
            Animator.SetTrigger( expressionTrigger );
            return _waitPromiseService.Run( waitTime );
        }

        /// <summary>
        /// Stops any walk in progress so dragging and walking do not move the tile at once, then
        /// raises Dragged with this tile as the sender.
        /// </summary>
        protected virtual    void OnDragged( object sender, DraggableEventArgs args ) { 
            Walker.Stop();
            Dragged( this, args );
        }

        /// <summary>
        /// Example: a group of 3 gives version 0, and a group of 1 gives version 2.
        /// </summary>
        private void SetCelebrationGroupSize( int value )
        {
            AnimatorVersionParam = 3 - value;
            _celebrationGroupSize = value;
        }

        /// <summary>
        /// Reverses the index within the group. Example: with a group size of 3, value 0 maps to 2
        /// and value 2 maps to 0. The group size has to be set first.
        /// </summary>
        private void SetAnimatorLinkPosition( int value )
        {
            int animatorLinkPosition = _celebrationGroupSize - 1 - value;
            AnimatorLinkPosition = animatorLinkPosition;
        }

        /// <summary>
        /// Stops the current walk and picks the left or right walk style before setting the target.
        /// Earlier completion listeners are cleared first, so a handler from a previous walk does
        /// not run when this walk ends.
        /// </summary>
        public IPromise WalkToTarget( Vector3 target, bool shouldUseSafePhysicsSurface = true, bool shouldWalkLeft = true )
        {
            Walker.Stop();

            if ( shouldWalkLeft )
            {
                Walker.Model.SetWalkStyle( LeftWalkStyle );
            }
            else
            {
                Walker.Model.SetWalkStyle( RightWalkStyle );
            }

            Walker.ShouldUsePhysicsSafeTarget = shouldUseSafePhysicsSurface;
            Walker.TargetPosition = target;

            IPromise walkPromise = new Promise();
            // Makes the body kinematic without tracking, so OnWalkCompleted can restore the state
            // the caller last chose.
            SetRigidBodyEnabled( false, false );
            Walker.ResetWalkCompletedListeners();
            Walker.WalkCompleted += ( a, b ) => OnWalkCompleted( walkPromise );
            Walker.Start( false );

            return walkPromise;
        }

        /// <summary>
        /// A running jump is killed first. DOTween's Kill does not fire OnComplete by default, so
        /// the promise from an interrupted jump is not resolved by it. The tween makes a single
        /// jump arc.
        /// </summary>
        public IPromise JumpToPosition( Vector3 position, float jumpPower, float jumpDuration )
        {
            IPromise tweenCompleted = new Promise();

            if ( _jumpTween != null )
            {
                _jumpTween.Kill();
            }

            _jumpTween = transform
                .DOJump( position, jumpPower, 1, jumpDuration );

            // The height difference is measured from the current position before the tween has
            // moved the tile.
            SetJumpEase( _jumpTween, ( position - transform.position ).y );

            _jumpTween.OnComplete( () => OnTweenComplete( tweenCompleted ) );

            return tweenCompleted;
        }

        private void OnTweenComplete( IPromise promise )
        {
            promise.Resolve();
        }

        private void SetJumpEase( Tween jumpTween, float verticalDisplacement )
        {
            if ( Math.Abs( verticalDisplacement ) < 0.005f )
            {
                jumpTween.SetEase( Ease.OutCubic );
                return;
            }

            jumpTween.SetEase( Ease.OutCubic );
        }

        /// <summary>
        /// Restores the tracked physics state before resolving, so continuations already see the
        /// rigidbody as the caller configured it.
        /// </summary>
        public void OnWalkCompleted( IPromise walkPromise )
        {
            IsRigidBodyEnabled = LastTrackedRigidBodyEnabledState;
            walkPromise.Resolve();
        }

        /// <summary>
        /// Same pattern as JumpToPosition: the previous rotation is killed and a fresh promise
        /// resolves when the new tween completes.
        /// </summary>
        public IPromise RotateToValue( Quaternion finalRotation, float duration )
        {
            IPromise tweenCompleted = new Promise();

            if ( _rotateTween != null )
            {
                _rotateTween.Kill();
            }
            
            _rotateTween = transform
                .DORotateQuaternion( finalRotation, duration )
                .OnComplete( () => OnTweenComplete( tweenCompleted ) );

            return tweenCompleted;
        }

        /// <summary>
        /// The blend value is set before the trigger so the transition it fires reads the new
        /// value. The promise resolves after a fixed 0.5 s.
        /// </summary>
        public IPromise PlayPhonemeAnimation( string phoneme )
        {
            int value = PhonemeBlendData.GetPhonemeBlendValue( phoneme );
            Animator.SetFloat( Data.BlendParam, value );
            Animator.SetTrigger( Data.PhonemeTrigger );
            return _waitPromiseService.Run( 0.5f );
        }

        /// <summary>
        /// Uses WordBlendData through the same lookup method, and waits a fixed 1 s.
        /// </summary>
        public IPromise PlayWordAnimation( string word )
        {
            int value = WordBlendData.GetPhonemeBlendValue( word );
            Animator.SetFloat( Data.BlendParam, value );
            Animator.SetTrigger( Data.WordTrigger );
            return _waitPromiseService.Run( 1f );
        }

        public void SetAnimatorTrigger( string trigger )
        {
            Animator.SetTrigger( trigger );
        }

        public void SetAnimatorFloat( string param, float value )
        {
            Animator.SetFloat( param, value );
        }

        public void SetAnimatorBool( string boolean, bool turnOn )
        {
            Animator.SetBool( boolean, turnOn );
        }

        /// <summary>
        /// Assigns the material to the Renderer of each transform that GetChildren returns under
        /// SkinnedMeshParentPath. Each of those needs a Renderer component, or GetComponent returns
        /// null and the assignment throws.
        /// </summary>
        public virtual void SetMaterial( Material material )
        {
            foreach ( Transform child in TransformUtilities.GetChildren( TransformUtilities.GetChild( transform, Data.SkinnedMeshParentPath, true ) ) )
            {
                child.GetComponent<Renderer>().material = material;
            }
        }

        /// <summary>
        /// Passing toTrack false changes the controllers without changing what AreIdleBreaksEnabled
        /// reports.
        /// </summary>
        private void SetRandomAnimationsEnabled( bool toEnable, bool toTrack = true )
        {
            if( toTrack ) { _areIdleBreaksEnabled = toEnable; }
            RandomAnimationControllers.ForEach( x => x.IsEnabled = toEnable );
        }

        /// <summary>
        /// Stops the animator for a random 0–1.5 s and then restores the cached speed, which shifts
        /// this tile's animation phase relative to others. A second call made during the pause
        /// caches speed 0 and restores 0.
        /// </summary>
        public void ForceDesyncAnimator()
        {
            float cachedAnimatorSpeed = Animator.speed;
            Animator.speed = 0f;
            _waitPromiseService.Run( MathUtilities.GetRandom( 0f, 1.5f ) ).Then( () => Animator.speed = cachedAnimatorSpeed );
        }
    }
}
