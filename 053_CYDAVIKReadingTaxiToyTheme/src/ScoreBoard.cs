/*
 * Lays out a row of score lights taken from a pre-filled pool, centering the active ones on the
 * board's local origin, and forwards state changes to them by index. Awake sets up six lights, and
 * Initialize can be called again to change the count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    /// <summary>
    /// ScoreBoard object/component representing the score bar containing a row of light objects.
    /// </summary>
    public class ScoreBoard : MonoBehaviour
    {
        [SerializeField]
        private float _lightWidth = 1f;

        [SerializeField]
        private float _lightSpacing = 0.5f;

        [SerializeField]
        private List<ScoreLight> _scoreLightsPool = new List<ScoreLight>();

        private int _lightCount = 6;

        private void Awake()
        {
            Initialize(_lightCount);
        }

        /// <summary>
        /// Initialize the state of the child lights.
        /// </summary>
        public void Initialize(int numberOfLights)
        {
            DisableLights();

            _lightCount = numberOfLights;

            // The row starts half its span left of centre: for 3 lights with width 1 and spacing
            // 0.5 the step is 1.5 and the offsets are -1.5, 0 and 1.5. numberOfLights must not
            // exceed the pool size.
            var initialPosition = -1f * (((float)numberOfLights - 1) * (_lightWidth + _lightSpacing) / 2f);

            for (var i = 0; i < numberOfLights; ++i)
            {
                var lightComponent = _scoreLightsPool[i];

                var newOffset = initialPosition + (i * (_lightWidth + _lightSpacing));
                lightComponent.transform.localPosition = new Vector3(newOffset, 0f, 0f);
                lightComponent.gameObject.SetActive(true);
            }
        }

        public void SetLightState(int index, TaxiToyConstants.LightStates state)
        {
            // An index at or past the active count only logs a warning, so a light hidden by
            // Initialize keeps its state.
            if (index >= _lightCount)
            {
                Debug.LogWarningFormat("Specified light index {0} is not currently active. Only {1} lights active. Nothing done.",
                                       index, _lightCount);

                return;
            }

            _scoreLightsPool[index].SetState(state);
        }

        private void DisableLights()
        {
            foreach (var light in _scoreLightsPool)
            {
                // Initializing each light here also stores its materials, which SetState needs.
                light.Initialize();

                light.gameObject.SetActive(false);
                light.SetState(TaxiToyConstants.LightStates.neutral);
            }
        }
    }
}
