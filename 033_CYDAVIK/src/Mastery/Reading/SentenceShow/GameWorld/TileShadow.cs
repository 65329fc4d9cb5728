/*
 * Gives a scene object a ground shadow, and optionally an animated face texture, from setup data
 * stored as serialized JSON. The controller calls SetupServices during setup, passing the shared
 * shadow factory and the other services, and the shadow is created at once. Shadow shape comes
 * from UseRoundShadow, which picks between the round and square prefabs the factory has been
 * given.
 */
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameWorld
{
    internal class TileShadow : MonoBehaviour
    {
        private IJsonService _jsonService;
        private IShadowFactory _shadowFactory;
        private IAnimatedTextureFactory _animatedTextureFactory;
        private IAnimatedTextureController _animatedTextureController;
        
        [SerializeField]
        private TextAsset _tileSetupDataJson;
        
        private TileSetupData _tileSetupData;
        /// <summary>
        /// Deserializes the JSON on first access and then returns the cached object. It needs
        /// _jsonService, so it cannot be read before SetupServices has stored that service.
        /// </summary>
        internal TileSetupData SetupData
        {
            get
            {
                if (_tileSetupData == null)
                {
                    _tileSetupData = _jsonService.Deserialize<TileSetupData>(_tileSetupDataJson.text);
                }
    
                return _tileSetupData;
            }
        }

        [SerializeField]
        private Transform ShadowOwnerTransform;

        public bool UseRoundShadow = false;
        public bool AnimateFaces = false;
        
        /// <summary>
        /// The services are stored before SetupShadow runs, because that step reads SetupData and
        /// calls the shadow factory.
        /// </summary>
        public void SetupServices(IShadowFactory shadowFactory, IJsonService jsonService, IAnimatedTextureFactory textureFactory)
        {
            _shadowFactory = shadowFactory;
            _jsonService = jsonService;
            _animatedTextureFactory = textureFactory;
            SetupShadow();

            if (AnimateFaces)
                SetupTextureController();
        }

        public void SetupShadow()
        {
            ShadowViewData shadowViewData = SetupData.ShadowViewData;
            SetShadow(new ShadowModel(SetupData.ShadowViewData));
        }
        
        private void SetShadow(ShadowModel shadowModel)
        {
            GameObject shadowOwner = ShadowOwnerTransform.gameObject;

            // The shadow is attached to ShadowOwnerTransform's object, not to this component's own
            // object.
            IShadowController shadow = _shadowFactory.Create(shadowOwner, shadowModel, UseRoundShadow);
            
            shadow.IsEnabled = true;
        }

        public void SetupTextureController()
        {
            var controller = _animatedTextureFactory.Create(this.gameObject, SetupData.AnimatedTextureSetupData);
            controller.Run();
        }
    }
}
