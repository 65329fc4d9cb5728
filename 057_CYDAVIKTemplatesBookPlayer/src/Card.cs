using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// One screen of the carousel: its data, and the content loaded from the data's addressable
    /// key while the card is shown.
    /// </summary>
    public abstract class Card
    {
        public ICardData Data { get; }
        public GameObject Content { get; private set; }
        public Action<Card> OnComplete;

        protected Card(ICardData data)
        {
            Data = data;
        }

        /// <summary>
        /// Instantiates the content under the parent through the container, so its components are
        /// injected, then initializes the card.
        /// </summary>
        public async UniTask Load(DiContainer container, Transform parent)
        {
            var prefab = await Addressables.LoadAssetAsync<GameObject>(Data.AddressableKey);
            Content = container.InstantiatePrefab(prefab, parent);
            await Initialize();
        }

        /// <summary>
        /// Disposes the card and destroys its content; Load brings it back.
        /// </summary>
        public void Unload()
        {
            if (Content == null)
            {
                return;
            }

            Dispose();
            UnityEngine.Object.Destroy(Content);
            Content = null;
        }

        protected abstract UniTask Initialize();
        public abstract UniTask Run();
        public abstract void Pause();
        public abstract void Resume();
        public abstract void Cancel();
        protected abstract void Dispose();
    }
}
