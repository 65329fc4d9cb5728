/*
 * Its JSON-backed properties parse their text asset on first access and cache the result, so later
 * reads return the same object. Init(Transform) points the shadow factory at the scene transform
 * and the shadow prefabs. It then sets up the look-at target, walker and random animation
 * factories, as the parameterless Init also does. Being a ScriptableObject, it is not built by the
 * container, so its Inject fields must be filled before any JSON property or Init is used.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    /// <summary>
    /// ASSET RESOURCE
    /// Blurt setup, look at data, context data. Anything that is level dependent for Blurts.
    /// These assets are _very_ loosely coupled with Blurt, so there are some dependencies between them. BlurtFactory is where the glue lies.
    /// </summary>
    public class BlurtSetupInfo : ScriptableObject
    {
        [Inject] private IJsonService              _jsonService;

        [Inject] private IShadowFactory _shadowFactory;
        [Inject] private IWalkerFactory _walkerFactory;
        /// <summary>
        /// Named bindings select the blurt-specific implementations of these factory interfaces.
        /// </summary>
        [Inject("Blurt")] private ILookAtTargetFactory _lookAtTargetFactory;
        [Inject("Blurt")] private Core.Animation.Behaviour.V1.IRandomizedAnimationFactory _randomAnimationFactory;

        [SerializeField] private GameObject[]       _blurtPrefabs;
        [SerializeField] private TextAsset       _blurtSetupDataJson;
        [SerializeField] private TextAsset       _lookAtViewDataJson;
        [SerializeField] private TextAsset       _phonemeToTextDataJson;
        [SerializeField] private TextAsset       _phonemeBlendDataJson;
        [SerializeField] private MaterialDictionary _materialsMap;
        [SerializeField] private GameObject         _shadowPrefab;
        [SerializeField] private GameObject         _squareShadowPrefab;
        [SerializeField] private WalkStyle[]        _walkStyles;
        [SerializeField] private RandomAnimBehaviorData[] _randomAnimationKeys;

        /// <summary>
        /// This text asset may be left unassigned; BlurtGameData then returns an empty string
        /// instead of reading it.
        /// </summary>
        [Header("Optional")]
        [SerializeField] private TextAsset       _blurtGameDataJson;

        private BlurtSetupData _blurtSetupData;
        private LookAtViewData _lookAtViewData;
        private PhonemeToTextData _phonemeToTextData;
        private BlendData _phonemeBlendData;

        public GameObject[] Prefabs => _blurtPrefabs;

        public GameObject ShadowPrefab => _shadowPrefab;

        /// <summary>
        /// An unassigned text asset throws here on first read, not when the asset loads.
        /// </summary>
        public BlurtSetupData SetupData => _blurtSetupData ?? (_blurtSetupData = _jsonService.Deserialize<BlurtSetupData>(_blurtSetupDataJson.text));

        public LookAtViewData LookAtData => _lookAtViewData ?? (_lookAtViewData = _jsonService.Deserialize<LookAtViewData>(_lookAtViewDataJson.text));

        public PhonemeToTextData PhonemeToTextData => _phonemeToTextData ?? (_phonemeToTextData = _jsonService.Deserialize<PhonemeToTextData>(_phonemeToTextDataJson.text));
        public BlendData PhonemeBlendData => _phonemeBlendData ?? (_phonemeBlendData = _jsonService.Deserialize<BlendData>(_phonemeBlendDataJson.text));

        public MaterialDictionary MaterialsMap => _materialsMap;

        public string BlurtGameData => _blurtGameDataJson == null ? string.Empty : _blurtGameDataJson.text;

        public void Init(Transform sceneTrans)
        {
            _shadowFactory.Setup(sceneTrans);

            _shadowFactory.SetRoundPrefab(_shadowPrefab);
            // The square shadow prefab is optional and is passed on only when assigned.
            if (_squareShadowPrefab != null) _shadowFactory.SetSquarePrefab(_squareShadowPrefab);

            // Reading LookAtData here triggers its one-time deserialization if nothing has read it
            // yet.
            LookAtTargetModel lookAtTargetModel = new LookAtTargetModel(LookAtData);
            _lookAtTargetFactory.Setup(lookAtTargetModel);

            _walkerFactory.SetupNormalStyles(_walkStyles);

            _randomAnimationFactory.Setup(_randomAnimationKeys);
        }

        /// <summary>
        /// Same setup as Init(Transform) without touching the shadow factory.
        /// </summary>
        public void Init()
        {
            LookAtTargetModel lookAtTargetModel = new LookAtTargetModel(LookAtData);
            _lookAtTargetFactory.Setup(lookAtTargetModel);

            _walkerFactory.SetupNormalStyles(_walkStyles);

            _randomAnimationFactory.Setup(_randomAnimationKeys);
        }
    }
}
