/*
 * Drives one blurt character in the Unity scene from its model, and is meant to be used only after
 * OnReady has run. OnReady reads Model.ViewData and finds the animator, renderers, face, shadow
 * owner and slime objects by the paths it holds, then subscribes to the model's state changes.
 * OnStateChanged maps each BlurtState to a fixed mix of object visibility, shadow, random idle
 * animations, rigidbody physics and carried flags. The other public members set animator
 * parameters, either directly or through BlurtAnimationNames, and play expressions that return
 * wait promises of fixed length. DOTween jump and rotate tweens resolve their own promises, and a
 * coroutine completes the phoneme onset animation after a per-sound delay.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.SlimeTime.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal class BlurtView : View<IBlurtModel>, IBlurtView
    {
        public Rigidbody RigidBody
        {
            get { return _rigidbody; }
        }

        /// <summary>
        /// Filled by injection. SetAsIntroBlurt can destroy it, which is why SetRigidBodyEnabled
        /// checks it for null before use.
        /// </summary>
        [InjectReference] private Rigidbody _rigidbody;
        
        /// <summary>
        /// Returns _animator, which is null until OnReady assigns it.
        /// </summary>
        public Animator Animator
        {
            get { return _animator; }
        }
        public Transform FaceTransform
        {
            get { return _faceTransform; }
        }
        [Inject] private IWaitPromiseService _waitPromiseService;
        [Inject] private IContainer _container;
        [Inject] private IGameDataService _gameDataService;
        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;
        [Inject] private IGameCoroutineService GameCoroutineService;

        [InjectReference] 
        public Transform Transform { get; private set; }
        /// <summary>
        /// Set from outside this class. SetActive and every branch of OnStateChanged dereference
        /// it, so it must be assigned before the model changes state.
        /// </summary>
        public IShadowController Shadow { get; set; }

        /// <summary>
        /// Set from outside this class. SetRandomAnimationsEnabled loops over it, so it must be
        /// non-null before any state change or write to AreIdleBreaksEnabled.
        /// </summary>
        public List<IRandomAnimationController> RandomAnimationControllers { get; set; }
        public GameObject GameObject { get; private set; }

        /// <summary>
        /// Holds only the most recent onset coroutine. PlayOnset overwrites it, so KillOnset can
        /// stop only the last one started.
        /// </summary>
        private ICoroutineHandle _onsetRoutine;

        private BlurtViewData _data;
        private Animator _animator;
        /// <summary>
        /// Cached copy of the last value written to the link-position float, so the getter never
        /// reads the animator.
        /// </summary>
        private int _animatorLinkPosition;
        private int _animatorVersionParam;
        private Tween _jumpTween;
        private Tween _rotateTween;
        private IAnimatedTextureController _animatedTextureController;
        private Collider _myCollider;
        private Renderer[] _skinnedMeshRenderers;
        /// <summary>
        /// Recorded idle-break preference. Entering Idle re-applies it after states that disabled
        /// the controllers without tracking.
        /// </summary>
        private bool _areIdleBreaksEnabled;
        private Transform _faceAnchor;
        private Transform _faceTransform;
        /// <summary>
        /// Face local position captured in OnReady and restored by ResetFace.
        /// </summary>
        private Vector3 _originalFacePosition;
        private Vector3 _defaultFaceOffSetFromAnchor;

        public string WordFormat => _data.WordFormat;
        public string WordOnsetFormat => _data.WordOnsetFormat;

        private GameObject _slimeBits;
        private GameObject _shakeParticles;

        /// <summary>
        /// _slimeBits is the first Slimerigpath child that OnReady found. If no entry matched, it
        /// is still null here.
        /// </summary>
        public void EnableSlimeBits(bool toEnable)
        {
            _slimeBits.SetActive(toEnable);
        }
        
        public void EnableShakeParticles(bool toEnable)
        {
            _shakeParticles.SetActive(toEnable);
        }

        public void ResetFace()
        {
            _faceTransform.localPosition = _originalFacePosition;
        }

        /// <summary>
        /// Walks Slimerigpath in order. For each entry it tries Splash_01 directly under it, then
        /// under Locator_Splash01_04, and the first hit gets slimeTexture before the loop stops.
        /// For example, with paths A and B, if only A/Locator_Splash01_04/Splash_01 exists, that
        /// renderer is used and B is never checked.
        /// </summary>
        public void SetupSlimeTexture(Texture slimeBitsTexture, Texture slimeTexture)
        {
            foreach (string o in _data.Slimerigpath)
            {
                if (Transform.GetChildGameObject(o + "/Splash_01") != null)
                {
                    // Writing to sharedMaterial changes every renderer that uses this material,
                    // not only this blurt.
                    Transform.GetChildGameObject(o + "/Splash_01").GetComponent<Renderer>().sharedMaterial.mainTexture =
                        slimeTexture;
                    break;
                } 

                else if (Transform.GetChildGameObject(o + "/Locator_Splash01_04/Splash_01") != null)
                {
                    Transform.GetChildGameObject(o + "/Locator_Splash01_04/Splash_01").GetComponent<Renderer>()
                        .sharedMaterial.mainTexture = slimeTexture;
                    break;
                }
            }

            // This also writes to a shared material, so every particle system that uses it shows
            // the new slime-bits texture.
            _shakeParticles.GetComponent<ParticleSystem>().GetComponent<Renderer>().sharedMaterial.mainTexture = slimeBitsTexture;
        }

        public Vector3 RootPosition
        {
            get { return Transform.position; }
            set { Transform.position = value; }
        }

        public void RoundEntry()
        {
        }

        public bool IsActive()
        {
            return GameObject.activeInHierarchy;
        }

        public Vector3 CenterPosition
        {
            // The configured offset is added to the root position. For example, a root at (2,0,0)
            // with an offset of (0,1,0) gives (2,1,0).
            get { return Transform.position + _data.CenterOffsetFromRoot; }
        }

        /// <summary>
        /// True goes through PlayExpression, which sets JumpingFlag and fires the jump trigger.
        /// False only clears the flag and fires nothing.
        /// </summary>
        public void NormalJump(bool isJumping)
        {
            if (isJumping)
            {
                PlayExpression(BlurtExpression.NormalJump);
            }
            else
            {
                _animator.SetBool(_data.JumpingFlag, false);
            }
        }

        public Transform ShadowOwnerTransform { get; private set; }

        public int AnimatorLinkPosition
        {
            get { return _animatorLinkPosition; }
            // The int is written to the animator as a float before it is cached. VersionParam
            // below follows the same pattern.
            set
            {
                _animator.SetFloat(_data.LinkPositionKey, value);
                _animatorLinkPosition = value;
            }
        }

        public void Transition(int variation)
        {
        }

        public int AnimatorVersionParam
        {
            get { return _animatorVersionParam; }
            set
            {
                _animator.SetFloat(_data.VersionParam, value);
                _animatorVersionParam = value;
            }
        }

        /// <summary>
        /// The getter returns the tracked preference. The setter applies it to every controller at
        /// once and records it.
        /// </summary>
        public bool AreIdleBreaksEnabled
        {
            get { return _areIdleBreaksEnabled; }
            set { SetRandomAnimationsEnabled(value); }
        }

        private void FreezeZPosition()
        {
            // Assigning constraints replaces all existing freezes, leaving only Z position frozen.
            _rigidbody.constraints = RigidbodyConstraints.FreezePositionZ;
        }

        /// <summary>
        /// The last toEnable value passed with toTrack true. Untracked calls leave it unchanged.
        /// </summary>
        public bool LastTrackedRigidBodyEnabledState { get; private set; }

        public override void OnReady()
        {
            base.OnReady();

            // _data must be set first, because every lookup below reads its paths.
            _data = Model.ViewData;
            GameObject = Transform.gameObject;
            Model.StateChanged += OnStateChanged;
            
            _myCollider = Transform.GetComponent<Collider>();
            
            // The guard means a repeated OnReady does not create and start a second animated
            // texture controller.
            if (_animatedTextureController == null)
            {
                _animatedTextureController = _animatedTextureFactory.Create(Transform.gameObject,
                    _data.AnimatedTextureSetupData);
                _animatedTextureController.Run();
            }
            _animator = Transform.GetOrAddComponentInChild<Animator>(_data.AnimatorPath, true);

            // One entry per transform that GetChildren returns, in the same order. GetComponent
            // gives null for any child without a Renderer.
            Transform[] smrs = Transform.GetChild(_data.SkinnedMeshParentPath, true).GetChildren();
            _skinnedMeshRenderers = new Renderer[smrs.Length];
            for (int i = 0; i < _skinnedMeshRenderers.Length; i++)
                _skinnedMeshRenderers[i] = smrs[i].GetComponent<Renderer>();

            ShadowOwnerTransform = Transform.GetChild(_data.ShadowOwnerPath, true);
            _faceTransform = Transform.GetChild(_data.FacePath, true);

            //Setup Face
            _originalFacePosition = _faceTransform.localPosition;
            FreezeZPosition();

            // The first entry that resolves wins. If none resolves, the last lookup leaves
            // _slimeBits null.
            foreach(string o in _data.Slimerigpath)
            {
                _slimeBits = Transform.GetChildGameObject(o);

                if (_slimeBits != null)
                {
                    break;
                }
            }

            _shakeParticles = Transform.GetChildGameObject(_data.Blurtslimebitsparticlepath, true);
        }

        /// <summary>
        /// Pauses the animator, then restores the cached speed after a random wait of 0 to 1.5
        /// seconds. Blurts that call this resume at different moments, which offsets their
        /// animations. The GameObject checks use Unity's overloaded null test, so a destroyed blurt
        /// is skipped both before and after the wait.
        /// </summary>
        public void ForceDesyncAnimator()
        {
            if (GameObject != null)
            {
                float cachedAnimatorSpeed = _animator.speed;
                _animator.speed = 0f;
                _waitPromiseService
                    .Run(MathUtilities.GetRandom(0f, 1.5f))
                    .Then(() =>
                    {
                        if (GameObject != null)
                        {
                            _animator.speed = cachedAnimatorSpeed;
                        }
                    });
            }
        }

        /// <summary>
        /// Shows or hides the shadow and the whole object together.
        /// </summary>
        public void SetActive(bool isActive)
        {
            Shadow.IsEnabled = isActive;
            GameObject.SetActive(isActive);
        }

        /// <summary>
        /// Enabling physics means turning off isKinematic. Pass toTrack false to change physics
        /// without touching LastTrackedRigidBodyEnabledState.
        /// </summary>
        public void SetRigidBodyEnabled(bool toEnable, bool toTrack = true)
        {
            if (_rigidbody != null)
            {
                _rigidbody.isKinematic = !toEnable;
            }
            if (toTrack)
            {
                LastTrackedRigidBodyEnabledState = toEnable;
            }
        }

        /// <summary>
        /// Only Idle turns physics on and re-applies the recorded idle-break preference. Held,
        /// Placed, Finished and Celebrating disable the controllers untracked. DomeIdle disables
        /// them tracked, which records false, so a later Idle keeps them off. Held is the only
        /// state that marks the blurt as carried. Celebrating never calls SetIsCarried, so the
        /// carried flag keeps its last value. Any unlisted state throws.
        /// </summary>
        private void OnStateChanged(object sender, BlurtStateChangedArgs args)
        {
            switch (args.State)
            {
                case BlurtState.DomeIdle:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = false;
                    SetRandomAnimationsEnabled(false);
                    SetRigidBodyEnabled(false);

                    SetIsCarried(false);
                    break;
                case BlurtState.Idle:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(_areIdleBreaksEnabled);
                    SetRigidBodyEnabled(true);
                    SetIsCarried(false);
                    break;
                case BlurtState.Held:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(true);
                    break;
                case BlurtState.Placed:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    SetIsCarried(false);
                    break;
                case BlurtState.Finished:
                    GameObject.SetActive(false);
                    Shadow.IsEnabled = false;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);

                    SetIsCarried(false);
                    break;
                case BlurtState.Celebrating:
                    GameObject.SetActive(true);
                    Shadow.IsEnabled = true;
                    SetRandomAnimationsEnabled(false, false);
                    SetRigidBodyEnabled(false);
                    _animator.SetTrigger(_data.CelebrateTrigger);
                    break;
                default:
                    throw new ArgumentException($"args.State {args.State} is not defined.");
            }
        }

        /// <summary>
        /// Returns early while Model.BlurtState is Finished, so in that state the carried flag and
        /// trigger are not written at all.
        /// </summary>
        private void SetIsCarried(bool isCarried)
        {
            if (Model.BlurtState == BlurtState.Finished)
            {
                return;
            }
            _animator.SetBool(_data.IsBeingCarriedFlag, isCarried);
            if (isCarried)
            {
                _animator.SetTrigger(_data.CarryTrigger);
            }
        }

        /// <summary>
        /// Every expression except Disappointed clears DisappointedFlag, so that flag stays on only
        /// until a different expression plays. Each returned promise is a fixed-length wait, not
        /// tied to the clip's real length. For example, Excited fires its trigger and resolves
        /// after 1.5 seconds. phonemeToPlay is used only by PhonemeJump.
        /// </summary>
        public IPromise PlayExpression(BlurtExpression expression, string phonemeToPlay = "")
        {
            if (expression != BlurtExpression.Disappointed)
            {
                _animator.SetBool(_data.DisappointedFlag, false);
            }
            switch (expression)
            {
                case BlurtExpression.Attraction:
                    _animator.SetTrigger(_data.AttractTrigger);
                    return _waitPromiseService.Run(0.5f);
                case BlurtExpression.Excited:
                    _animator.SetTrigger(_data.ExcitedTrigger);
                    return _waitPromiseService.Run(1.5f);
                case BlurtExpression.Surprised:
                    _animator.SetTrigger(_data.SurprisedTrigger);
                    return _waitPromiseService.Run(1.5f);
                case BlurtExpression.Disappointed:
                    _animator.SetBool(_data.DisappointedFlag, true);
                    _animator.SetTrigger(_data.DisappointedTrigger);
                    return _waitPromiseService.Run(1f);
                case BlurtExpression.Aghast:
                    _animator.SetTrigger(_data.AghastTrigger);
                    return _waitPromiseService.Run(1f);
                case BlurtExpression.NormalJump:
                    _animator.SetBool(_data.JumpingFlag, true);
                    _animator.SetTrigger(_data.NormalJumpTrigger);
                    // JumpingFlag stays true after this wait and is cleared only by
                    // NormalJump(false).
                    return _waitPromiseService.Run(0.25f);
                case BlurtExpression.ElongatedJump:
                    _animator.SetTrigger(_data.ElongatedJumpTrigger);
                    return _waitPromiseService.Run(1.5f);
                case BlurtExpression.PhonemeJump:
                    // The 0.5-second promise from PlayPhonemeAnimation is discarded, and the
                    // caller waits 1 second.
                    PlayPhonemeAnimation(phonemeToPlay);
                    return _waitPromiseService.Run(1f);
                case BlurtExpression.Celebration:
                    _animator.SetTrigger(_data.CelebrateTrigger);
                    return _waitPromiseService.Run(1f);
                default:
                    // Unlisted expressions fire the reset trigger and return a promise that is
                    // already resolved.
                    _animator.SetTrigger(_data.ResetTrigger);
                    return Promise.Resolved();
            }
        }

        /// <summary>
        /// Looks up the phoneme's blend value in game data, writes it to the phoneme float, then
        /// fires both the phoneme and tapped triggers.
        /// </summary>
        public IPromise PlayPhonemeAnimation(string phoneme)
        {
            int blurtIndex = _gameDataService.GetPhonemeBlendValue(phoneme);
            _animator.SetFloat(_data.PhonemeParam, blurtIndex);
            _animator.SetTrigger(_data.PhonemeTrigger);
            _animator.SetTrigger(_data.TappedTrigger);
            return _waitPromiseService.Run(0.5f);
        }

        public IPromise PlayLinkAnimation(bool toLink)
        {
            _animator.SetBool(_data.IsLinkedToggle, toLink);
            _animator.SetTrigger(toLink ? _data.LinkUpTrigger : _data.UnlinkTrigger);
            return _waitPromiseService.Run(0.5f);
        }

        /// <summary>
        /// Reads the animator bool directly, so it reflects PlayLinkAnimation and any other writer
        /// of that parameter.
        /// </summary>
        public bool IsLinked()
        {
            return _animator.GetBool(_data.IsLinkedToggle);
        }

        /// <summary>
        /// A running jump is killed before the new one starts. Kill without completing skips
        /// OnComplete, so a promise from a replaced jump stays pending.
        /// </summary>
        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration)
        {
            IPromise tweenCompleted = new Promise();
            if (_jumpTween != null)
            {
                _jumpTween.Kill();
            }
            _jumpTween = Transform.DOJump(position, jumpPower, 1, jumpDuration);
            // Vertical displacement is measured before the tween moves the transform. For example,
            // going from y 0 to y 0.002 gives 0.002, which is below the threshold, so the model's
            // default jump curve is used. Going from y 0 to y 1 uses OutCubic.
            SetJumpEase(_jumpTween, (position - Transform.position).y); //pass in relative pos
            _jumpTween.OnComplete(() => OnTweenComplete(tweenCompleted));
            return tweenCompleted;
        }

        private void SetJumpEase(Tween jumpTween, float verticalDisplacement)
        {
            // Displacements under 0.005 units count as a level jump.
            if (Mathf.Abs(verticalDisplacement) < 5.0E-3f)
            {
                jumpTween.SetEase(Model.DefaultJumpCurve.JumpCurve);
            }
            else
            {
                jumpTween.SetEase(Ease.OutCubic);
            }
        }

        public IPromise RotateToValue(Quaternion finalRotation, float duration)
        {
            IPromise tweenCompleted = new Promise();
            if (_rotateTween != null)
            {
                _rotateTween.Kill();
            }
            // Uses the same pattern as JumpToPosition: a replaced rotation is killed, and its
            // promise is never resolved.
            _rotateTween = Transform.DORotateQuaternion(finalRotation, duration).OnComplete(() => OnTweenComplete(tweenCompleted));
            return tweenCompleted;
        }

        private void OnTweenComplete(IPromise promise)
        {
            promise.Resolve();
        }

        public IPromise PlayUnison()
        {
            _animator.SetTrigger(_data.UnisonTrigger);
            return _waitPromiseService.Run(1f);
        }

        public void SetAnimatorTrigger(string trigger)
        {
            _animator.SetTrigger(trigger);
        }

        public void SetAnimatorBool(string flag, bool turnOn)
        {
            _animator.SetBool(flag, turnOn);
        }
        
        public void SetAsIntroBlurt()
        {
            // Destroy takes effect at the end of the frame. After that the field compares equal to
            // null, so SetRigidBodyEnabled skips it, but FreezeZPosition does not check.
            UnityEngine.Object.Destroy(_rigidbody);
        }

        public void SetColliderEnabled(bool enabled)
        {
            // _myCollider comes from the root transform only, as found in OnReady.
            _myCollider.enabled = enabled;
        }

        public void SetMaterial(Material material)
        {
            // Applies the same material to every renderer cached in OnReady.
            foreach (Renderer skinnedMeshRenderer in _skinnedMeshRenderers)
            {
                skinnedMeshRenderer.material = material;
            }
        }

        public void SetParent(Transform parent)
        {
            Transform.SetParent(parent);
        }


        /// <summary>
        /// With toTrack false the recorded preference survives temporary disabling, as in Held or
        /// Placed, so Idle can restore it.
        /// </summary>
        private void SetRandomAnimationsEnabled(bool toEnable, bool toTrack = true)
        {
            if (toTrack)
            {
                _areIdleBreaksEnabled = toEnable;
            }
            foreach (IRandomAnimationController contoller in RandomAnimationControllers)
            {
                contoller.IsEnabled = toEnable;
            }
        }

        public void PlayReset()
        {
            _animator.SetTrigger(_data.ResetTrigger);
        }

        /// <summary>
        /// SetTrigger, SetBool, SetFloat and SetInt all resolve the parameter name through
        /// GetBlurtAnimString, so any enum value without a case there maps to the default branch.
        /// </summary>
        public void SetTrigger(BlurtAnimationNames name)
        {
            _animator.SetTrigger(GetBlurtAnimString(name));
        }

        public void SetBool(BlurtAnimationNames name, bool isOn)
        {
            _animator.SetBool(GetBlurtAnimString(name), isOn);
        }


        public void SetFloat(BlurtAnimationNames name, float value)
        {
            _animator.SetFloat(GetBlurtAnimString(name), value);
        }

        public void SetInt(BlurtAnimationNames name, int value)
        {
            _animator.SetInteger(GetBlurtAnimString(name), value);
        }

        /// <summary>
        /// Maps each enum value to a name stored in the view data. Entries ending in Tag are state
        /// tags for IsCurrentTag, not animator parameters.
        /// </summary>
        public string GetBlurtAnimString(BlurtAnimationNames animName)
        {
            switch (animName)
            {
                case BlurtAnimationNames.DunkTrigger:
                    return _data.Dunktrigger;
                case BlurtAnimationNames.ExitPoolTrigger:
                    return _data.Exitpooltrigger;
                case BlurtAnimationNames.VersionFloat:
                    return _data.Versionfloat;
                case BlurtAnimationNames.BlurtPositionInt:
                    return _data.Blurtpositionint;
                case BlurtAnimationNames.BlurtCountInt:
                    return _data.Blurtcountint;
                case BlurtAnimationNames.LaunchTrigger:
                    return _data.Launchtrigger;
                case BlurtAnimationNames.ChimeLaunchTrigger:
                    return _data.Chimelaunchtrigger;
                case BlurtAnimationNames.ResetToEmptyTrigger:
                    return _data.Resettoemptytrigger;
                case BlurtAnimationNames.ResetToIdleTrigger:
                    return _data.Resettoidletrigger;
                case BlurtAnimationNames.ToLaunchTubeTrigger:
                    return _data.Tolaunchtubetrigger;
                case BlurtAnimationNames.WordsTrigger:
                    return _data.Wordstrigger;
                case BlurtAnimationNames.DropRollTrigger:
                    return _data.Droprolltrigger;
                case BlurtAnimationNames.DropReactTrigger:
                    return _data.Dropreacttrigger;
                case BlurtAnimationNames.ChimeTag:
                    return _data.ChimeTag;
                case BlurtAnimationNames.IdleTag:
                    return _data.IdleTag;
                case BlurtAnimationNames.TargetHitTag:
                    return _data.TargetHitTag;
                case BlurtAnimationNames.ReadyToLaunchTag:
                    return _data.ReadyToLaunchTag;
                case BlurtAnimationNames.SlimeFinishedTag:
                    return _data.SlimeFinishedTag;
                case BlurtAnimationNames.EndEntranceTag:
                    return _data.EndEntranceTag;
                case BlurtAnimationNames.EndChimeTag:
                    return _data.EndChimeTag;
                case BlurtAnimationNames.StartFallingTag:
                    return _data.StartFallingTag;
                case BlurtAnimationNames.HitPoolTag:
                    return _data.HitPoolTag;
                case BlurtAnimationNames.ExitTrigger:
                    return _data.ExitTrigger;
                case BlurtAnimationNames.ExitFromFloorTrigger:
                    return _data.ExitFromFloorTrigger;
                case BlurtAnimationNames.ExitToFloorTrigger:
                    return _data.ExitToFloorTrigger;
                case BlurtAnimationNames.SlimeExitingTag:
                    return _data.SlimeExitingTag;
                case BlurtAnimationNames.WA_Exit_Trigger:
                    return _data.Waexittrigger;
                case BlurtAnimationNames.BothArmsFlag:
                    return _data.Botharmsflag;
                case BlurtAnimationNames.FlipperInt:
                    return _data.Flipperint;
                case BlurtAnimationNames.ChimeLaunchInt:
                    return _data.Chimelaunchint;
                case BlurtAnimationNames.WATrigger:
                    return _data.Watrigger;
                case BlurtAnimationNames.OutroTrigger:
                    return _data.Outrotrigger;
                case BlurtAnimationNames.CATrigger:
                    return _data.Catrigger;
                case BlurtAnimationNames.SlimePuddle1Tag:
                    return _data.Blurtslimepuddletag1;
                case BlurtAnimationNames.SlimePuddle2Tag:
                    return _data.Blurtslimepuddletag2;
                case BlurtAnimationNames.SlimePuddle3Tag:
                    return _data.Blurtslimepuddletag3;
                case BlurtAnimationNames.SlimeParticlesTag:
                    return _data.Blurtslimeparticlestag;
                case BlurtAnimationNames.IdleBreakTag:
                    return _data.Idlebreaktag;
                case BlurtAnimationNames.PuddlePlayTag:
                    return _data.Puddleplaytag;
                default:
                    return string.Empty;
            }
        }

        public bool IsCurrentTag(BlurtAnimationNames tag, int layer)
        {
            // Checks only the state currently playing on the given layer, not the state the layer
            // is moving toward.
            return _animator.GetCurrentAnimatorStateInfo(layer).IsTag(GetBlurtAnimString(tag));
        }

        /// <summary>
        /// The blend value comes from the first character of soundID, so an empty soundID makes
        /// Substring throw. For example, "sh_01" looks up "s". The matching reset is done later by
        /// FinishOnset.
        /// </summary>
        public void PlayOnset(string soundID)
        {
            float blendVal = _gameDataService.GetPhonemeBlendValue(soundID.Substring(0, 1));

            _animator.SetFloat(_data.PhonemeParam, blendVal);
            _animator.SetTrigger(_data.PhonemeTrigger);

            // The previous onset routine is not stopped here. Its handle is simply replaced.
            _onsetRoutine = GameCoroutineService.Run(FinishOnset(soundID), "ST_Onset");
        }

        private IEnumerator<float> FinishOnset(string soundID)
        {
            // The delay is looked up by the full soundID, not by the first character used for the
            // blend value.
            float delay = _gameDataService.GetOnsetDelay(soundID);

            yield return GameCoroutineService.WaitForSeconds(delay);

            // After the delay the phoneme float goes back to 0, and the phoneme and tapped
            // triggers fire again.
            _animator.SetFloat(_data.PhonemeParam, 0f);
            _animator.SetTrigger(_data.PhonemeTrigger);
            _animator.SetTrigger(_data.TappedTrigger);
        }

        /// <summary>
        /// Stops the most recent onset routine. It does not reset animator parameters, and the
        /// handle is not cleared afterward.
        /// </summary>
        public void KillOnset()
        {
            if (_onsetRoutine != null)
            {
                GameCoroutineService.KillCoroutine(_onsetRoutine);
            }
        }
    }
}
