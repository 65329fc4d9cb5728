/*
 * Loads typed Unity assets, sub-asset arrays and sound banks out of asset bundles and returns each
 * result as a promise. Every load first gets its bundle through LoadAssetBundle from the game
 * asset service, then chains a synchronous lookup inside the resolved bundle. Load and
 * LoadSubAssets throw ContentLoadingException from that lookup when the payload has no content
 * path or nothing is found. Sound banks are cached as promises, so callers asking for the same
 * bank share one load, and LoadSound builds on that cache. UnloadCachedAssets drops bundles and
 * the bank cache together, so a later bank request loads its bundle again.
 */
using System;
using System.Collections.Generic;

using CYDAVIK.GameSdk.V1.Factories.Exceptions;
using CYDAVIK.GameSdk.V1.Interfaces;

using CYDAVIK.LogServices.Interfaces.V1.Interfaces;

using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Factories
{
    public class ContentFactory : IContentFactory
    {
        private readonly IGameAssetService _gameAssetService;
        private readonly IGameSoundBankResolver _soundBankResolver;
        private readonly ILogService _logService;
        private readonly IActiveGameResolver _activeGameResolver;

        /// <summary>
        /// Stores the promise rather than the bank, so a request made while the first load is still
        /// pending gets the same promise instead of starting another load. Keys are built in
        /// LoadSoundBank, e.g. bundle "audio" and path "Banks/Ui" give "audio/Banks/Ui".
        /// </summary>
        private readonly Dictionary<string, IPromise<IGameSoundBank>> _soundBanks =
            new Dictionary<string, IPromise<IGameSoundBank>>();

        public ContentFactory(IGameAssetService gameAssetService,
            IGameSoundBankResolver soundBankResolver,
            ILogService logService,
            IActiveGameResolver activeGameResolver)
        {
            _gameAssetService = gameAssetService;
            _soundBankResolver = soundBankResolver;
            _logService = logService;
            _activeGameResolver = activeGameResolver;
        }

        /// <summary>
        /// The bank cache is cleared in the same step as the bundles, so no cached promise goes on
        /// handing out a bank taken from an unloaded bundle.
        /// </summary>
        public void UnloadCachedAssets()
        {
            _logService.InfoFormat("ContentFactory: unloading asset bundles, {0} sound banks", _soundBanks.Count);

            _gameAssetService.UnloadAllBundles();
            _soundBanks.Clear();

            // This will unload ALL unused resources in the entire app, not just the ones we created
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Used by Load inside its Chain callback. A null or empty ContentPath and a lookup that
        /// finds nothing both throw ContentLoadingException naming the item.
        /// </summary>
        private T OnLoadAssetFromBundle<T>(AssetBundle bundle, IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object
        {
            if (!string.IsNullOrEmpty(contentItemPayload.ContentPath))
            {
                var asset = bundle.LoadAsset<T>(contentItemPayload.ContentPath);

                // Uses Unity's object truthiness, so a missing or destroyed object counts as not
                // found, not only a C# null.
                if (asset)
                {
                    return asset;
                }

                throw new ContentLoadingException("ContentFactory: Asset is null. Could not find asset for item: " +
                                                  contentItemPayload.Name + " at path: " +
                                                  contentItemPayload.ContentPath);
            }

            throw new ContentLoadingException("ContentFactory: Content path is null for content item: " +
                                              contentItemPayload.Name);
        }

        private T[] OnLoadSubAssetFromBundle<T>(AssetBundle bundle, IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object
        {
            if (!string.IsNullOrEmpty(contentItemPayload.ContentPath))
            {
                var assets = bundle.LoadAssetWithSubAssets<T>(contentItemPayload.ContentPath);

                // Only a null array counts as failure here; an empty array is returned to the
                // caller as is.
                if (assets != null)
                {
                    return assets;
                }

                throw new ContentLoadingException("ContentFactory: Assets are null. Could not find asset for item: " +
                                                  contentItemPayload.Name + " at path: " +
                                                  contentItemPayload.ContentPath);
            }

            throw new ContentLoadingException("ContentFactory: Content path is null for content item: " +
                                              contentItemPayload.Name);
        }

        public IPromise<T> Load<T>(IContentItemPayload contentItemPayload) where T : UnityEngine.Object
        {
            // The asset lookup runs only once the bundle promise resolves.
            return LoadAssetBundle(contentItemPayload.BundleName)
                .Chain(bundle => Promise<T>.Resolved(OnLoadAssetFromBundle<T>(bundle, contentItemPayload)));
        }

        public IPromise<T[]> LoadSubAssets<T>(IContentItemPayload contentItemPayload) where T : UnityEngine.Object
        {
            return LoadAssetBundle(contentItemPayload.BundleName)
                .Chain(bundle => Promise<T[]>.Resolved(OnLoadSubAssetFromBundle<T>(bundle, contentItemPayload)));
        }

        /// <summary>
        /// Each bank is loaded once per bundle and bank name; a failed load is forgotten so it can be retried.
        /// </summary>
        public IPromise<IGameSoundBank> LoadSoundBank(IContentItemPayload soundBankContentItem)
        {
            // A null BundleName or ContentPath still gives a key, because string concatenation
            // treats null as empty; e.g. null and "Bank" give "/Bank".
            string key = soundBankContentItem.BundleName + "/" + soundBankContentItem.ContentPath;
            if (!_soundBanks.TryGetValue(key, out IPromise<IGameSoundBank> soundBank))
            {
                soundBank = LoadAssetBundle(soundBankContentItem.BundleName)
                    .Chain(bundle => Promise<IGameSoundBank>.Resolved(_soundBankResolver.GetSoundBank(bundle, soundBankContentItem.ContentPath)));
                soundBank.Catch(_ => _soundBanks.Remove(key));
                _soundBanks[key] = soundBank;
            }
            return soundBank;
        }

        public IPromise<IGameSound> LoadSound(IContentItemPayload soundBankContentItem, string soundName)
        {
            // Waits for the cached bank. When HasSound is false it returns a failed promise naming
            // the sound and the bank item, and GetSound is never called with an unknown name.
            return LoadSoundBank(soundBankContentItem).Chain(soundBank => soundBank.HasSound(soundName)
                ? Promise<IGameSound>.Resolved(soundBank.GetSound(soundName))
                : Promise<IGameSound>.Failed(new ContentLoadingException("ContentFactory: Sound " + soundName + " is not in sound bank " + soundBankContentItem.Name)));
        }

        /// <summary>
        /// Every bundle request in this class goes through here, with the payload's bundle name as
        /// the key.
        /// </summary>
        public IPromise<AssetBundle> LoadAssetBundle(string key)
        {
            return _gameAssetService.GetAssetBundle(key);
        }
    }
}
