/*
 * Defines a Timeline clip whose inspector settings decide whether a bound particle system plays or
 * stops, and which emission, start color and material overrides apply. When the graph is built,
 * CreatePlayable creates a ParticleControlBehavior and copies the play flag onto it. For each
 * non-empty override list, it sets the matching flag, hands over the list and turns the first
 * element's enum into an int code from 0 to 3. The behaviour reads only element 0 of each list, so
 * extra elements have no effect, and an empty list leaves that override off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [System.Serializable]
    public class ParticleControlAsset : PlayableAsset, ITimelineClipAsset
    {
        [Space(20)]
        [Header("PLAY or STOP Particle System")]
        [Tooltip("Toggle ON = PLAY -- OFF = STOP")]
        [SerializeField] private bool _playSystem;

        [Header("Emission Overrides")]
        [Tooltip("Add 1 element to override Emission Settings")]
        [SerializeField] private List<EmissionSettings> _emissionSettingsList = new List<EmissionSettings>();

        [Header("Start Color Overrides")]
        [Tooltip("Add 1 element for Color Settings")]
        [SerializeField] private List<ColorSettings> _colorSettingsList = new List<ColorSettings>();
        
        [Header("Renderer Overrides")]
        [SerializeField] private List<RendererSettings> _rendererSettingsList = new List<RendererSettings>();
        
        //Extra notes: I don't want blending clip capabilities
        public ClipCaps clipCaps { get; private set; }

        //--Class for Emission Overrides
        [System.Serializable]
        public class EmissionSettings
        {
            [Space]
            [Header("Emission Type")]
            [Tooltip("Override emission type using Single CONSTANT or Single CURVE.  NOTE: For curve you must set Min/Max in Curve Editor!")]
            [SerializeField] private ConstantOrCurve _rateType;
            public enum ConstantOrCurve { constant, randomTwoConstants, curve, randomTwoCurves }
            [SerializeField] private float _emissionRateMin;
            [SerializeField] private float _emissionRateMax;
            [SerializeField] private AnimationCurve _emissionCurveA;
            [SerializeField] private AnimationCurve _emissionCurveB;
            public ConstantOrCurve RateType { get { return _rateType; } }
            public float EmissionRateMin { get { return _emissionRateMin; } }
            public float EmissionRateMax { get { return _emissionRateMax; } }
            public AnimationCurve EmissionCurveA { get { return _emissionCurveA; } }
            public AnimationCurve EmissionCurveB { get { return _emissionCurveB; } }
        }
        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            //Return the PlayableAsset converted into a playable for runtime.
            var playable = ScriptPlayable<ParticleControlBehavior>.Create(graph);
            // The settings are pushed onto the new behaviour instance; the list fields are shared
            // by reference with this asset, not copied.
            var clone = playable.GetBehaviour();
            clone.PlaySystem = _playSystem;

            //Override Emission
            if (_emissionSettingsList.Count > 0) 
            {
                clone.UpdateEmissionRate = true;
                clone.EmissionParamsData = _emissionSettingsList;
            
            Debug.Log("the rate type is: " + _emissionSettingsList[0].RateType.ToString());
                // The int code follows the enum order, e.g. randomTwoCurves gives 3, which
                // SetEmission maps back to a two-curve rate; any other value falls back to 0, a
                // constant rate.
                switch (_emissionSettingsList[0].RateType)
                {
                    case EmissionSettings.ConstantOrCurve.constant: 
                        clone.EmissionType = 0; Debug.Log("Its constant"); break;
                    case EmissionSettings.ConstantOrCurve.randomTwoConstants: 
                        clone.EmissionType = 1; Debug.Log("Its randomTwoConstants"); break;
                    case EmissionSettings.ConstantOrCurve.curve: 
                        clone.EmissionType = 2; Debug.Log("Its curve"); break;
                    case EmissionSettings.ConstantOrCurve.randomTwoCurves: 
                        clone.EmissionType = 3; Debug.Log("Its randomTwoCurves"); break;
                    default: 
                        clone.EmissionType = 0; break;
                }

            }

            //Override Color
            if (_colorSettingsList.Count > 0)
            {
                clone.OverrideStartColor = true;
                clone.ColorSettingsData = _colorSettingsList;

                // Same mapping for start color; with no default branch, a value outside the four
                // names leaves ColorType at its initial 0.
                switch (_colorSettingsList[0].ColorType)
                {
                    case ColorType.SingleColor:
                        clone.ColorType = 0;
                        break;
                    case ColorType.RandomTwoColors:
                        clone.ColorType = 1;
                        break;
                    case ColorType.Gradient:
                        clone.ColorType = 2;
                        break;
                    case ColorType.RandomTwoGradients:
                        clone.ColorType = 3;
                        break;
                }
            }

            //Override Renderer
            if (_rendererSettingsList.Count > 0)
            {
                // The behaviour applies the first element's material and skips it when that
                // material is null.
                clone.OverrideRendererSettings = true;
                clone.RendererSettingsData = _rendererSettingsList;
            }

            return playable;
        }
        
        //--Class for Color Overrides
        public enum ColorType { SingleColor, RandomTwoColors, Gradient, RandomTwoGradients }
        [System.Serializable]
        public class ColorSettings
        {
            /// <summary>
            /// Selects which colors are read: A alone for SingleColor and Gradient, and A and B for
            /// the two random modes.
            /// </summary>
            [SerializeField] private ColorType _colorType;
            [SerializeField] private Color _startColorA;
            [SerializeField] private Color _startColorB;
            [SerializeField] private Gradient _startGradientA;
            [SerializeField] private Gradient _startGradientB;

            public ColorType ColorType { get { return _colorType; } }
            public Color StartColorA { get { return _startColorA; } }
            public Color StartColorB { get { return _startColorB; } }
            public Gradient StartGradientA { get { return _startGradientA; } }
            public Gradient StartGradientB { get { return _startGradientB; } }
        }

        //class for renderer override settings
        [System.Serializable]
        public class RendererSettings
        {
            [SerializeField] private Material _particleMaterial;
            public Material ParticleMaterial { get { return _particleMaterial; } }
        }
    }
}
