/*
 * Serialized asset that bundles what tile setup needs: prefabs, JSON text assets, materials, walk
 * styles and random-animation keys. Each JSON asset is parsed through the injected IJsonService on
 * first access and the result is cached, so the service must be injected before any of those
 * properties is read. Init hands the configured data to the injected shadow, look-at, walker and
 * random-animation factories. The overload that takes a scene Transform also sets up shadows, and
 * the other skips them.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.LookAt;
using CYDAVIK.Mastery.Reading.Shared.V1.PathFinding;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Utilities;
using CYDAVIK.Mastery.Core.Animation.Behaviour.V1;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Tiles
{
    /// <summary>
    /// Plain data filled by deserializing the tile setup JSON; its setters are private, so other
    /// code can read the values but not assign them.
    /// </summary>
    public class TileSetupData
    {
        public string AnimatorPath { get; private set; }
        public AnimatedTextureSetupData AnimatedTextureSetupData { get; private set; }
        public string SkinnedMeshParentPath { get; private set; }
        public string ShadowOwnerPath { get; private set; }
        public ShadowViewData ShadowViewData { get; private set; }
        public Vector3 CenterOffsetFromRoot { get; private set; }
        public string LinkPositionKey { get; private set; }
        public string VersionParam { get; private set; }
        public string LinkUpTrigger { get; private set; }
        public string UnlinkTrigger { get; private set; }
        public string BlendParam { get; private set; }
        public string PhonemeTrigger { get; private set; }
        public string WordTrigger { get; private set; }
        public string UnisonTrigger { get; private set; }

        public TileSetupData(string animatorPath, AnimatedTextureSetupData animatedTextureSetupData, string skinnedMeshParentPath, string shadowOwnerPath, ShadowViewData shadowViewData, Vector3 centerOffsetFromRoot, string linkPositionKey, string versionParam, string linkUpTrigger, string unlinkTrigger, string blendParam, string phonemeTrigger, string wordTrigger, string unisonTrigger)
        {
            AnimatorPath = animatorPath;
            AnimatedTextureSetupData = animatedTextureSetupData;
            SkinnedMeshParentPath = skinnedMeshParentPath;
            ShadowOwnerPath = shadowOwnerPath;
            ShadowViewData = shadowViewData;
            CenterOffsetFromRoot = centerOffsetFromRoot;
            LinkPositionKey = linkPositionKey;
            VersionParam = versionParam;
            LinkUpTrigger = linkUpTrigger;
            UnlinkTrigger = unlinkTrigger;
            BlendParam = blendParam;
            PhonemeTrigger = phonemeTrigger;
            WordTrigger = wordTrigger;
            UnisonTrigger = unisonTrigger;
        }
    }

    public class TileSetupInfo : ScriptableObject
    {
        [Inject]
        private IJsonService _jsonService;

        [Inject]
        private IShadowFactory _shadowFactory;

        [Inject]
        private IWalkerFactory _walkerFactory;

        [Inject("Tile")]
        private ILookAtTargetFactory _lookAtTargetFactory;

        [Inject("Tile")]
        private IRandomizedAnimationFactory _randomAnimationFactory;

        [SerializeField] private GameObject[] _tilePrefabs = default;
        [SerializeField] private TextAsset _tileSetupDataJson = default;
        [SerializeField] private TextAsset _tilePhonemeToTextDataJson = default;
        [SerializeField] private TextAsset _tilePhonemeBlendDataJson = default;
        [SerializeField] private TextAsset _tileWordBlendDataJson = default;
        [SerializeField] private TextAsset _lookAtViewDataJson = default;
        [SerializeField] private MaterialDictionary _materialsMap = default;
        [SerializeField] private GameObject _shadowPrefab = default;
        [SerializeField] private WalkStyle[] _walkStyles = default;
        [SerializeField] private RandomAnimBehaviorData[] _randomAnimationKeys = default;

        /// <summary>
        /// Only the game data asset may be left unassigned; every other text asset is read without
        /// a null check the first time its property is used.
        /// </summary>
        [Header("Optional")]
        [SerializeField] private TextAsset _tileGameDataJson = default;

        private TileSetupData _tileSetupData;
        private LookAtViewData _lookAtViewData;
        private PhonemeToTextData _phonemeToTextData;
        private BlendData _phonemeBlendData;
        private BlendData _wordBlendData;

        /// <summary>
        /// This returns the serialized array itself, so changes to its elements are seen by every
        /// reader of this asset.
        /// </summary>
        public GameObject[] Prefabs { get { return _tilePrefabs; } }
        public TileSetupData SetupData
        {
            get
            {
                // A null result from deserialization is not cached, so the parse is repeated on
                // the next read.
                if (_tileSetupData == null)
                {
                    _tileSetupData = _jsonService.Deserialize<TileSetupData>(_tileSetupDataJson.text);
                }

                return _tileSetupData;
            }
        }

        public LookAtViewData LookAtData
        {
            get
            {
                if (_lookAtViewData == null)
                {
                    // Both Init overloads read LookAtData, so calling either one forces this
                    // parse.
                    _lookAtViewData = _jsonService.Deserialize<LookAtViewData>(_lookAtViewDataJson.text);
                }

                return _lookAtViewData;
            }
        }

        public PhonemeToTextData PhonemeToTextData
        {
            get
            {
                if (_phonemeToTextData == null)
                {
                    _phonemeToTextData = _jsonService.Deserialize<PhonemeToTextData>(_tilePhonemeToTextDataJson.text);
                }

                return _phonemeToTextData;
            }
        }
        
        public BlendData PhonemeBlendData
        {
            get
            {
                if (_phonemeBlendData == null)
                {
                    // Phoneme and word blend data share the BlendData type but come from separate
                    // assets and have separate caches.
                    _phonemeBlendData = _jsonService.Deserialize<BlendData>(_tilePhonemeBlendDataJson.text);
                }

                return _phonemeBlendData;
            }
        }
        
        public BlendData WordBlendData
        {
            get
            {
                if (_wordBlendData == null)
                {
                    _wordBlendData = _jsonService.Deserialize<BlendData>(_tileWordBlendDataJson.text);
                }

                return _wordBlendData;
            }
        }

        public MaterialDictionary MaterialsMap { get { return _materialsMap; } }
        public WalkStyle[] WalkStyles { get { return _walkStyles; } }
        public string TileGameData
        {
            get
            {
                // Nothing is cached here: each read returns the asset text again, or an empty
                // string when no asset is assigned.
                if (_tileGameDataJson != null)
                {
                    return _tileGameDataJson.text;
                }

                return string.Empty;
            }
        }
        
        /// <summary>
        /// The walker factory must receive the walk styles before it creates any walker whose model
        /// has no style, so Init has to run before such walkers are built.
        /// </summary>
        public void Init(Transform sceneTrans)
        {
            // The shadow factory gets the scene Transform, and this asset's shadow prefab becomes
            // its square prefab.
            _shadowFactory.Setup(sceneTrans);
            _shadowFactory.SetSquarePrefab(_shadowPrefab);

            LookAtTargetModel lookAtTargetModel = new LookAtTargetModel(LookAtData);
            _lookAtTargetFactory.Setup(lookAtTargetModel);

            _walkerFactory.SetupNormalStyles(_walkStyles);

            _randomAnimationFactory.Setup(_randomAnimationKeys);
        }

        /// <summary>
        /// Same setup as the other overload, except that the shadow factory is left untouched.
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
