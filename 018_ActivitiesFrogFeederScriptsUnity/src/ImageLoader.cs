/*
 * Loads sprites from addressable assets and keeps a per-instance cache of new sprites keyed by
 * address. LoadImages starts one load per address not yet cached and waits for all of them. It
 * then builds a fresh sprite over each loaded sprite's full texture, and GetLoadedImage reads that
 * cache. The finalizer destroys the sprites created here.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Unity
{
    public class ImageLoader
    {
        private AddressableLoader _addressableLoader;
        private Dictionary<string, Sprite> _loadedImages = new Dictionary<string, Sprite>();
        
        public ImageLoader(AddressableLoader addressableLoader)
        {
            _addressableLoader = addressableLoader;
        }

        /// <summary>
        /// Runs on the finalizer thread whenever the garbage collector gets to it, and hands the
        /// sprites to the main thread to be destroyed.
        /// </summary>
        ~ImageLoader()
        {
            var sprites = new List<Sprite>(_loadedImages.Values);
            UniTask.Post(() =>
            {
                foreach (var sprite in sprites)
                    Object.Destroy(sprite);
            });
        }
        
        public async UniTask LoadImages(string[] imageAddresses)
        {
            List<Task<Sprite>> tasks = new List<Task<Sprite>>();
            List<string> pendingAddresses = new List<string>();

            foreach (string addr in imageAddresses)
            {
                // Skips cached or already-queued addresses, so duplicates in imageAddresses load
                // once and the Add below cannot hit an existing key.
                if (!_loadedImages.ContainsKey(addr) && !pendingAddresses.Contains(addr))
                {
                    pendingAddresses.Add(addr);
                    tasks.Add(_addressableLoader.LoadAssetAsync<Sprite>(addr).AsTask());
                }
            }

            await Task.WhenAll(tasks);

            for (int i = 0; i < pendingAddresses.Count; i++)
            {
                var texture = tasks[i].Result.texture;
                // Full-texture rect, centred pivot, 256 pixels per unit: a 512 by 256 texture
                // gives a sprite 2 units wide and 1 unit tall.
                var newSprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 256);
                _loadedImages.Add(pendingAddresses[i], newSprite);
            }
        }

        public Sprite GetLoadedImage(string imageAddress)
        {
            // A missing address logs an error and yields null instead of throwing, so callers
            // receive a null sprite.
            if (!_loadedImages.ContainsKey(imageAddress))
            {
                Debug.LogError($"Image with address {imageAddress} has not been loaded. Returning null");
                return null;
            }
            
            return _loadedImages[imageAddress];
        }
    }
}
