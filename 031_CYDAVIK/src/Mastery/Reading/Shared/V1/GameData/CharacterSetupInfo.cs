/*
 * A ScriptableObject asset that holds one character type's configuration: prefabs, a material map
 * and several JSON text assets that are deserialized on demand through the injected JSON service.
 * Init uses the character type string as a category key in the injected IoC container. It binds,
 * if needed, and then configures a randomized-animation factory and a look-at factory per
 * category, plus one walker factory with no category. Both injected fields must be filled before
 * Init or any JSON getter is used. Missing optional data only logs a warning and skips that step.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.GameData
{
    using UnityEngine;
    using KrakenIoc.Core.V1;
    using KrakenIoc.Core.V1.Interfaces;
    using JsonServices.V1.Interfaces;
    using Blurts;
    using Core.Animation.Behaviour.V1;
    using Utilities;
    using LookAt;
    using PathFinding;
    using Mastery.Reading.Shared.GameData;
    using Shared.GameData;

    public class CharacterSetupInfo : ScriptableObject
    {
        /// <summary>
        /// Filled by the container through the Inject attribute; null until this asset has been
        /// injected.
        /// </summary>
        [Inject]
        private IJsonService _jsonService;
        [Inject]
        private IContainer _container;

        [Header("Required")]
        [SerializeField]
        private string _characterType;
        [SerializeField]
        private MaterialDictionary _materialsMap;
        [SerializeField]
        private TextAsset _setupDataJson;
        [SerializeField]
        private GameObject[] _characterPrefabs;

        [Header("Optional")]
        [SerializeField]
        private TextAsset _lookAtViewDataJson;
        [SerializeField]
        private TextAsset _phonemeToTextDataJson;
        [SerializeField]
        private TextAsset _phonemeBlendDataJson;
        [SerializeField]
        private TextAsset _wordBlendDataJson;
        [SerializeField]
        private RandomAnimBehaviorData[] _randomAnimationKeys;
        [SerializeField]
        private WalkStyle[] _walkStyles;


        public GameObject[] Prefabs => _characterPrefabs;

        public MaterialDictionary MaterialsMap => _materialsMap;

        public WalkStyle[] WalkStyles => _walkStyles;

        /// <summary>
        /// Deserializes the required setup JSON into whatever type the caller asks for, producing a
        /// new object on every call.
        /// </summary>
        public T GetSetupData<T>()
        {
            return _jsonService.Deserialize<T>(_setupDataJson.text);
        }

        /// <summary>
        /// Each access deserializes the text again, so repeated reads give separate objects; when
        /// the asset is unassigned it warns and returns null.
        /// </summary>
        public PhonemeToTextData PhonemeToTextData
        {
            get
            {
                if (_phonemeToTextDataJson != null)
                    return _jsonService.Deserialize<PhonemeToTextData>(_phonemeToTextDataJson.text);

                Debug.LogWarning("No PhonemeToTextDataJson set.");
                return null;
            }
        }

        public BlendData PhonemeBlendData
        {
            get
            {
                if (_phonemeBlendDataJson != null)
                    return _jsonService.Deserialize<BlendData>(_phonemeBlendDataJson.text);

                Debug.LogWarning("No PhonemeBlendDataJson set.");
                return null;
            }
        }

        public BlendData WordBlendData
        {
            get
            {
                if (_wordBlendDataJson != null)
                    return _jsonService.Deserialize<BlendData>(_wordBlendDataJson.text);

                Debug.LogWarning("No WordBlendDataJson set.");
                return null;
            }
        }

        public void Init()
        {
            // Stops here because every binding below is keyed by this category, and an empty key
            // cannot identify the character.
            if (string.IsNullOrEmpty(_characterType))
            {
                Debug.LogError("git gud");
                return;
            }

            // anim 
            if (_randomAnimationKeys.Length != 0)
            {
                // The existing-binding check lets several assets or repeated Init calls for one
                // type share a singleton, but Setup still runs again, so the last Init's keys are
                // the ones kept.
                if (_container.HasBindingForCategory<IRandomizedAnimationFactory>(_characterType) == false)
                {
                    _container.Bind<IRandomizedAnimationFactory>().To<RandomizedAnimationFactory>().WithCategory(_characterType).AsSingleton();
                }

                _container.ResolveWithCategory<IRandomizedAnimationFactory>(_characterType).Setup(_randomAnimationKeys);
            }
            else
            {
                Debug.LogWarning("No RandomAnimationKeys for: " + _characterType);
            }

            // look at
            if (_lookAtViewDataJson != null)
            {
                if (!_container.HasBindingForCategory<ILookAtTargetFactory>(_characterType))
                {
                    _container.Bind<ILookAtTargetFactory>().To<LookAtTargetFactory>().WithCategory(_characterType).AsSingleton();
                }

                var factory = _container.ResolveWithCategory<ILookAtTargetFactory>(_characterType);
                // The view data is deserialized once here and wrapped in a model that becomes the
                // factory's default for later Create calls.
                var model = new LookAtTargetModel(_jsonService.Deserialize<LookAtViewData>(_lookAtViewDataJson.text));
                factory.Setup(model);
            }
            else
            {
                Debug.LogWarning("No LookAtData for: " + _characterType);
            }

            // walk style
            if (_walkStyles.Length != 0)
            {
                // This factory has no category, so all character types share it, and each Init
                // that has walk styles passes them to the same instance.
                if (!_container.HasBindingFor<IWalkerFactory>()) _container.Bind<IWalkerFactory>().To<WalkerFactory>().AsSingleton();
                _container.Resolve<IWalkerFactory>().SetupNormalStyles(_walkStyles);
            }
            else
            {
                Debug.LogWarning("No Walk Styles for: " + _characterType);
            }
        }
    }
}
