/*
 * Gives the cuckoo a changing skin. SetupUpCuckoo loads a CuckooData asset asynchronously, keeps a
 * shuffled copy of its textures and collects the view's renderer materials. Each AssignNewColor
 * call then puts the next texture on every collected material and advances a wrapping index. The
 * texture list is filled only when the load resolves, while the materials are gathered at once.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.ContentLoading;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Cuckoo
{
    public class CuckooController : Controller<ICuckooView>, ICuckooController
    {
        [Inject] private IContentLoadingService _contentLoadingService;

        private List<Material> _cuckooMaterials = new List<Material>();
        private List<Texture> _cuckooColorTextures = new List<Texture>();

        private int _currentColorTextureIndex;
        
        public void SetupUpCuckoo(CYDAVIK.GameSdk.V1.Interfaces.IContentSetPayload contentSetPayload)
        {
            _contentLoadingService.LoadContentItem<CuckooData>(contentSetPayload, "CuckooData").Then((data) =>
            {
                _cuckooColorTextures = new List<Texture>(data.TextureVariationList);
                _cuckooColorTextures.Shuffle();
            });
            
            foreach (MeshRenderer meshRenderer in View.CuckooMeshRenderers)
            {
                // Renderer.material gives each renderer its own material instance, so texture
                // changes reach only the cuckoo's renderers.
                _cuckooMaterials.Add(meshRenderer.material);
            }
            
            _currentColorTextureIndex = 0;
        }

        public void AssignNewColor()
        {
            Texture nextTexture = _cuckooColorTextures[_currentColorTextureIndex];

            foreach (Material mat in _cuckooMaterials)
            {
                mat.mainTexture = nextTexture;
            }
            
            // Increment texture index to the next color
            _currentColorTextureIndex++;
            // Wraps to the start: with 3 textures, successive calls use indices 0, 1, 2, 0.
            if (_currentColorTextureIndex >= _cuckooColorTextures.Count)
            {
                _currentColorTextureIndex = 0;
            }
        }
    }
}
