/*
 * Game-level asset access by single key: fetching bundles or URLs and caching bytes return
 * promises, while unloading one or all bundles is synchronous.
 */
using CYDAVIK.Promises.V1.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IGameAssetService
    {
         void UnloadAllBundles();
         void UnloadBundle(string assetKey);
         IPromise<AssetBundle> GetAssetBundle(string assetKey);
         IPromise<string> CacheBytes(string assetKey);
         IPromise<Uri> GetUrl(string assetKey);
    }
}
