/*
 * Linearly moves its GameObject from the position it had at Init toward a target that can change
 * every frame. A dragged item therefore eases into following the pointer instead of jumping.
 * Update advances the elapsed time and sets the position. Once the elapsed time reaches the
 * duration, it just returns the latest target.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.SchemaUtilities
{
    public class BeginDragReactiveTweener : MonoBehaviour
    {
        public bool Complete { get; private set; }

        private Vector3 _startingPosition;
        
        private Vector3 _targetPosition;

        private float _tweenDuration;

        private float _tweenTime;

        private Action _onComplete;

        public void Init(float tweenDuration, Vector3 targetPosition)
        {
            _tweenTime = 0f;
            _startingPosition = transform.position;
            _tweenDuration = Mathf.Max(tweenDuration, 0f);
            // A zero or negative duration starts complete, which also keeps the lerp below from
            // dividing by zero.
            Complete = _tweenDuration <= 0f;
            _targetPosition = targetPosition;
        }

        public Vector3 UpdateTargetPosition(Vector3 newTargetPosition)
        {
            _targetPosition = newTargetPosition;
            return CalculateNewPosition();
        }

        private Vector3 CalculateNewPosition()
        {
            Vector3 position;
            if (!Complete)
            {
                var vectorDiff = _targetPosition - _startingPosition;
                // Example: with duration 0.25 and elapsed 0.1 the delta is 0.4, so going from
                // (0,0,0) toward (10,0,0) gives (4,0,0).
                var lerpDelta = Mathf.Min(_tweenTime / _tweenDuration, 1f);
                position = _startingPosition + vectorDiff * lerpDelta;
                if (lerpDelta >= 1f)
                {
                    Complete = true;
                    _onComplete?.Invoke();
                }
            }
            else
            {
                position = _targetPosition;
            }

            return position;
        }

        private void Update()
        {
            if (!Complete)
            {
                _tweenTime += Time.deltaTime;
                transform.position = CalculateNewPosition();
            }
        }
    }
}
