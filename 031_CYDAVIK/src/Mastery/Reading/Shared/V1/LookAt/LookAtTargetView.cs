/*
 * Moves a character's face transform toward a target and feeds the look direction to an animator.
 * Init finds the animator, face and anchor by paths from the model data and records the face's
 * resting offset from the anchor. UpdateFace builds a direction from the anchor to the target,
 * reshapes its vertical part, and turns the distance into a capped offset with no Z movement. It
 * then blends toward that position during a window after DelayTime and snaps to it outside that
 * window. EnableLookAnimation restarts that window and toggles the animator's looking state.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;
    using SpruceMVC.Core;
    using SpruceMVC.Unity.Core.Injection;
    using SpruceMVC.Unity.Interfaces;
    using Reading.Utilities;

    public class LookAtTargetView : View<ILookAtTargetModel>, ILookAtTargetView
    {
        public Transform TargetTransform { get; set; }

        [InjectReference]
        public IUnityLifeCycleComponent UnityLifeCycleComponent { get; private set; }

        // privates
        protected Transform _staticFaceAnchor;
        protected Transform _faceTransform;
        protected Animator _animator;
        private LookAtViewData _viewData;

        private Vector3 _defaultFaceOffSetFromAnchor;
        private float _currentTime;
        private float _lastElapsedTime;

        public void Init(Transform objectTransform)
        {
            _viewData = Model.ViewData;

            // Child lookups use the data's paths, so Init must run before UpdateFace.
            _animator = objectTransform.GetChild(_viewData.AnimPath, true).GetComponent<Animator>();
            _faceTransform = objectTransform.GetChild(_viewData.FacePath, true);
            _staticFaceAnchor = objectTransform.GetChild(_viewData.FaceAnchor, true);

            // The resting offset is captured once, from the pose at Init time.
            _defaultFaceOffSetFromAnchor = _faceTransform.position - _staticFaceAnchor.position;
        }
        
        public override void OnReady()
        {
            base.OnReady();
        }

        public void UpdateFace(float elapsedTime)
        {                        
            Vector3 localPos = TargetTransform.position - _staticFaceAnchor.position;
            float globalDistance = localPos.magnitude;
            Vector3 lookAtDirection = Vector3.Normalize(localPos);
                        
            // Downward components shrink tenfold and upward ones above 0.1 grow by half: y -0.5
            // becomes -0.05, y 0.4 becomes 0.6, and y 0.05 is unchanged, so the vector is no
            // longer unit length.
            if (lookAtDirection.y < 0)
            {
                //down distance
                lookAtDirection = lookAtDirection.WithY(lookAtDirection.y / 10);
            }
            else if(lookAtDirection.y > 0.1)
            {
                //up distance
                lookAtDirection = lookAtDirection.WithY(lookAtDirection.y * 1.5f);
            }

            // Linear mapping with a cap: with MaxLocal 0.1 and MaxGlobal 5, a distance of 2 gives
            // 0.04, and a distance of 10 gives 0.2, which is cut to 0.1.
            float localDistance = globalDistance * _viewData.MaxLocalFaceDistance / _viewData.MaxGlobalFaceDistance;
            if (localDistance > _viewData.MaxLocalFaceDistance)
                localDistance = _viewData.MaxLocalFaceDistance;

            Vector3 faceOffset = lookAtDirection * localDistance;
            faceOffset = faceOffset.WithZ(0); //Don't ever move along Z axis so no huge clipping on either end

            Vector3 newFacePosition = _staticFaceAnchor.position + _defaultFaceOffSetFromAnchor + faceOffset;

            // elapsedTime is already a running total from the controller, so only its change since
            // the last call is added.
            float elapsedDelta = elapsedTime - _lastElapsedTime;
            _lastElapsedTime = elapsedTime;
            // Negative deltas, such as after the controller resets its total, add nothing; the
            // view's own timer is reset separately in EnableLookAnimation.
            _currentTime += Mathf.Max(0f, elapsedDelta);

            // With DelayTime 0.5, BlendTime 1 and a timer of 1.0, the lerp value is 0.5; because
            // each frame starts from the face's current position, the approach compounds over the
            // window.
            if (_currentTime > _viewData.DelayTime && _currentTime < _viewData.DelayTime + _viewData.BlendTime)
            {
                var lerpValue = (_currentTime - _viewData.DelayTime) / _viewData.BlendTime;
                newFacePosition = Vector3.Lerp(_faceTransform.position, newFacePosition, lerpValue);
            }

            _faceTransform.position = newFacePosition;

            // The animator gets the reshaped direction, so its up value reflects the scaling
            // above.
            SetCoordinates(lookAtDirection.x, lookAtDirection.y);
        }

        public void SetCoordinates(float x, float y)
        {
            if (_animator != null)
            {
                _animator.SetFloat("LookLeftValue", x);
                _animator.SetFloat("LookUpValue", y);
            }
        }

        /// <summary>
        /// The view timer resets only when an animator was found; turning looking off also zeroes
        /// both look parameters.
        /// </summary>
        public void EnableLookAnimation(bool truth)
        {
            if (_animator != null)
            {
                _currentTime = 0;
                _animator.SetBool("IsLooking", truth);

                if (!truth)
                {
                    _animator.SetFloat("LookLeftValue", 0);
                    _animator.SetFloat("LookUpValue", 0);
                }
            }
        }

        /// <summary>
        /// Both helpers are no-ops when Init found no Animator on the animator path.
        /// </summary>
        public void SetBool(string param, bool truth)
        {
            if (_animator != null)
            {
                _animator.SetBool(param, truth);
            }
        }

        public void TriggerAnim(string animation)
        {
            if (_animator != null)
            {
                _animator.SetTrigger(animation);
            }
        }
    }
}
