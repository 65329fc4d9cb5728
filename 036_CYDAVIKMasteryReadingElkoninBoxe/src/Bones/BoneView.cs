/*
 * Unity view for a bone that plays DOTween movement and maps the model's state onto physics and
 * visibility. Transform is only assigned in OnReady, from the injected GameObject, and OnReady
 * also subscribes to the model's StateChanged. JumpToTarget, MoveAlongPath and CancelAllMoves
 * share one tween field and one pending promise. Starting a move kills the running tween and fails
 * its promise before creating a new one, so at most one move is pending and callers of an
 * interrupted move see a failure instead of silence.
 */
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using DG.Tweening;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class BoneView : View<IBoneModel>, IBoneView
    {
        public IShadowController Shadow { get; set; }

        [InjectReference] 
        public GameObject GameObject { get; private set; }

        [InjectReference]
        public Rigidbody Rigidbody { get; private set; }

        public Transform Transform { get; private set; }

        public bool IsKinematic
        {
            get => Rigidbody.isKinematic;
            set => Rigidbody.isKinematic = value;
        }

        /// <summary>
        /// The inverse of isKinematic; it reads as false and ignores writes when no Rigidbody is
        /// present.
        /// </summary>
        private bool _isRigidBodyEnabled
        {
            get => Rigidbody != null && !Rigidbody.isKinematic;
            set
            {
                if (Rigidbody != null)
                    Rigidbody.isKinematic = !value;
            }
        }

        private Tween _jumpTween;
        private IPromise _jumpTweenPromise;

        public override void OnReady()
        {
            base.OnReady();

            Transform = GameObject.transform;
            Model.StateChanged += OnStateChanged;
        }
        
        public void SetMaterial(Material material)
        {
            var meshRenderer = Transform.GetComponent<MeshRenderer>();
            meshRenderer.material = material;
        }
        
        public IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration)
        {
            // Handles current tweens
            if (_jumpTween != null)
                _jumpTween.Kill();

            // Killing a tween does not run its OnComplete by default, so the old promise is failed
            // here or it would never settle.
            if (_jumpTweenPromise != null)
                _jumpTweenPromise.Fail(new Exception("Jump could not be finished."));
            
            // Creates new promise and starts new jump
            _jumpTweenPromise = new Promise();
            
            // One arc of the given height over jumpDuration at constant speed. On landing, a
            // 0.4-second punch of 16 degrees about Z plays, and only the punch's completion
            // resolves the promise.
            _jumpTween = Transform.DOJump(target, jumpStrength, 1, jumpDuration)
                .SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    var punchRotation = new Vector3(0f, 0f, 16f);
                    _jumpTween = Transform.DOPunchRotation(punchRotation, .4f, 10, 1)
                        .OnComplete(() =>
                        {
                            _jumpTweenPromise.Resolve();
                            _jumpTweenPromise = null;
                        });
                });

            return _jumpTweenPromise;
        }

        public IPromise MoveAlongPath(Vector3[] wayPoints, float moveDuration)
        {
            // Handles current tweens
            if (_jumpTween != null)
                _jumpTween.Kill();

            if (_jumpTweenPromise != null)
                _jumpTweenPromise.Fail(new Exception("Jump could not be finished."));
            
            // Creates new promise and starts moving along the path
            _jumpTweenPromise = new Promise();
            
            // CatmullRom curve through the waypoints, sampled with 10 subdivisions per segment.
            var path = new Path(PathType.CatmullRom, wayPoints, 10);
            
            var lastPosition = Transform.position;
            var pathTween = DOTween.To(PathPlugin.Get(), () => Transform.position, updatedPosition =>
                    {
                        Transform.position = updatedPosition;
                        // Turns the bone's X axis along the step just moved and blends toward that
                        // by the running tween's fullPosition, which is elapsed time that
                        // Quaternion.Lerp clamps to 0..1, so after the first second of the move
                        // the facing is applied fully each frame.
                        var updatedRotation =
                            VectorUtilities.RotationWithXLookingAt((updatedPosition - lastPosition).normalized,
                                Transform.up);
                            Transform.rotation =
                            Quaternion.Lerp(Transform.rotation, updatedRotation, _jumpTween.fullPosition);
                            lastPosition = updatedPosition;
                        }, path, moveDuration)
                .SetTarget(Transform)
                .SetEase(Ease.InOutQuad)
                .OnComplete(() =>
                {
                    _jumpTweenPromise.Resolve();
                    _jumpTweenPromise = null;
                });
            
            // Set on the created tweener, before its first update.
            pathTween.plugOptions.mode = PathMode.Full3D;
            _jumpTween = pathTween;

            return _jumpTweenPromise;
        }

        public void CancelAllMoves()
        {
            if (_jumpTween != null)
                _jumpTween.Kill();

            // With nothing pending there is no promise to fail, so repeated cancels do nothing
            // more.
            if (_jumpTweenPromise == null)
                return;
            
            _jumpTweenPromise.Fail(new Exception("Jump was cancelled."));
            _jumpTweenPromise = null;
        }
        
        private void OnStateChanged([NotNull] object sender, [NotNull] BoneStateChangedArgs args)
        {
            var state = args.State;
            // Idle hands the bone to physics; Held and FeedReady make it kinematic; Consumed also
            // deactivates the object; any other value throws ArgumentException.
            switch (state)
            {
                case BoneState.Idle:
                    _isRigidBodyEnabled = true;
                    break;
                case BoneState.Held:
                    _isRigidBodyEnabled = false;
                    break;
                case BoneState.FeedReady:
                    _isRigidBodyEnabled = false;
                    break;
                case BoneState.Consumed:
                    _isRigidBodyEnabled = false;
                    GameObject.SetActive(false);
                    break;
                default:
                    throw new ArgumentException($"args.State {args.State} is not defined.");
            }
        }
    }
}
