/*
 * Ramps the attached Animator's playback speed each frame at 5 per second, up toward 1.5 while
 * switched on and down toward 0 when off.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    public class SoundSliderBooster : MonoBehaviour
    {
        private Animator _anim;
        private bool _isOn;
        private float _speed;

        private void Awake()
        {
            _anim = GetComponent<Animator>();
        }

        public void ToggleOn(bool turnOn)
        {
            _isOn = turnOn;
        }

        private void Update()
        {
            var acceleration = 5f;
            var maxSpeed = 1.5f;

            if (_isOn)
                _speed += Time.deltaTime * acceleration;
            else
                _speed -= Time.deltaTime * acceleration;

            // The clamp keeps speed within 0 to 1.5, so switching on from rest reaches full speed
            // after 0.3 seconds.
            _speed = Mathf.Clamp(_speed, 0, maxSpeed);
            _anim.speed = _speed;
        }
    }
}
