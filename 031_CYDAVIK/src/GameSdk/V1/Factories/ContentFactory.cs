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

        public void UnloadCachedAssets()
        {
            _logService.InfoFormat("ContentFactory: unloading asset bundles, {0} sound banks", _soundBanks.Count);

            _gameAssetService.UnloadAllBundles();
            _soundBanks.Clear();

            // This will unload ALL unused resources in the entire app, not just the ones we created
            Resources.UnloadUnusedAssets();
        }

        private T OnLoadAssetFromBundle<T>(AssetBundle bundle, IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object
        {
            if (!string.IsNullOrEmpty(contentItemPayload.ContentPath))
            {
                var asset = bundle.LoadAsset<T>(contentItemPayload.ContentPath);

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

        public IPromise<AssetBundle> LoadAssetBundle(string key)
        {
            return _gameAssetService.GetAssetBundle(key);
        }
    }
}
