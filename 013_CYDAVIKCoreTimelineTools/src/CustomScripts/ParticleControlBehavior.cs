/*
 * Applies a clip's particle settings to the ParticleSystem bound to the track. ProcessFrame is
 * called each frame, but in play mode it acts only once per behaviour instance. It either stops
 * the system, or applies the enabled emission, start color and renderer overrides and then starts
 * playback. It then sets a flag so that later frames do nothing. ParticleControlAsset fills the
 * data properties when the graph is built, and the Set methods read only element 0 of each list,
 * relying on the int codes 0 to 3 chosen there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    public class ParticleControlBehavior : PlayableBehaviour
    {
        // Particle System component
        ParticleSystem _system;

        // Emission Component
        ParticleSystem.EmissionModule _emissionModule;

        // Exposed Triggers
        bool _playSystem;
        /// <summary>
        /// Latches after the first play-mode frame, so stop or play and the overrides are not
        /// reapplied on every frame the clip is active.
        /// </summary>
        bool _systemHasBeenSet = false;

        //Emission
        bool _updateEmissionRate = false;
        int _emissionType;

        //Color
        bool _overrideStartColor = false;
        int _colorType;

        //Renderer
        bool _overrideRendererSettings = false;

        public List<ParticleControlAsset.EmissionSettings> EmissionParamsData { get; set; }
        public List<ParticleControlAsset.ColorSettings> ColorSettingsData { get; set; }
        public List<ParticleControlAsset.RendererSettings> RendererSettingsData { get; set; }
        public bool PlaySystem { get { return _playSystem; } set { _playSystem = value; } }

        public bool UpdateEmissionRate { get { return _updateEmissionRate; } set { _updateEmissionRate = value; } }
        public int EmissionType { get { return _emissionType; } set { _emissionType = value; } }

        public bool OverrideStartColor { get { return _overrideStartColor; } set { _overrideStartColor = value; } }
        public int ColorType { get { return _colorType; } set { _colorType = value; } }

        public bool OverrideRendererSettings { get { return _overrideRendererSettings; } set { _overrideRendererSettings = value; } }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // playerData is the object bound to the track, which ParticleControlTrack declares as
            // a ParticleSystem.
            _system = playerData as ParticleSystem;

            if (_system == null)
            {
                Debug.LogWarningFormat("No particle system attached to track!");
                return;
            }

            // The emission module is a handle into the system, so assigning rateOverTime on this
            // copy changes the live system.
            _emissionModule = _system.emission;

            // In edit mode nothing is applied and the flag stays false, so the first play-mode
            // frame still runs this block.
            if (!_systemHasBeenSet && Application.isPlaying)
            {
                if (!_playSystem)
                {
                    _system.Stop();
                }
                else 
                {
                    // Overrides are applied before Play, so the first particles emitted already
                    // use them.
                    if (_updateEmissionRate)
                    {
                        SetEmission();
                    }

                    if (_overrideStartColor)
                    {
                        SetStartColor();
                    }

                    if (_overrideRendererSettings)
                    {
                        SetRenderer();
                    }
                    
                    _system.Play();
                }

                _systemHasBeenSet = true;
            }
        }

        //process emission changes
        void SetEmission()
        {
            // Example: code 1 with min 5 and max 20 gives a rate picked at random between 5 and 20
            // particles per second.
            switch (_emissionType)
            {
                //Emit at a Constant Set Rate
                case 0:
                    _emissionModule.rateOverTime = EmissionParamsData[0].EmissionRateMin;
                    return;

                //Emit between two Constants at Random
                case 1:
                    _emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(EmissionParamsData[0].EmissionRateMin, EmissionParamsData[0].EmissionRateMax);
                    return;
                
                
                //Emit using a Curve
                case 2:
                    // The multiplier of 1 makes curve values the rate itself, so a curve value of
                    // 30 means 30 particles per second.
                    _emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(1,  EmissionParamsData[0].EmissionCurveA);
                    return;

                //Emit between two Curves at Random
                case 3:
                    _emissionModule.rateOverTime = new ParticleSystem.MinMaxCurve(1,  EmissionParamsData[0].EmissionCurveA, EmissionParamsData[0].EmissionCurveB);
                    return;

                default:
                    _emissionModule.rateOverTime = EmissionParamsData[0].EmissionRateMin;
                    return;
            }
        }

        //process start color changes
        void SetStartColor()
        {
            // main is a module handle like emission, so setting startColor on it updates the
            // system.
            var main = _system.main;

            switch (_colorType)
            {
                //Set a Single Color
                case 0:
                    main.startColor = new ParticleSystem.MinMaxGradient(ColorSettingsData[0].StartColorA);
                    return;

                //Set between Two Colors
                case 1:
                    main.startColor = new ParticleSystem.MinMaxGradient(ColorSettingsData[0].StartColorA, ColorSettingsData[0].StartColorB);
                    return;

                //Apply a Gradient over the Particle's Lifetime
                case 2:
                    main.startColor = new ParticleSystem.MinMaxGradient(ColorSettingsData[0].StartGradientA);
                    return;

                //Blend between two Gradients
                case 3:
                    main.startColor = new ParticleSystem.MinMaxGradient(ColorSettingsData[0].StartGradientA, ColorSettingsData[0].StartGradientB);
                    return;
            }
        }

        void SetRenderer()
        {
            // A null material leaves the renderer's current material in place.
            if (RendererSettingsData[0].ParticleMaterial != null)
            {
                _system.GetComponent<ParticleSystemRenderer>().material = RendererSettingsData[0].ParticleMaterial;
            }
        }
    }
}
