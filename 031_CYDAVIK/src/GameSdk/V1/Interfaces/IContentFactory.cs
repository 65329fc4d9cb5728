/*
 * Loads game content described by content item payloads as promises: single assets or sub-assets
 * of a UnityEngine.Object type, sound banks, single sounds from a bank, and asset bundles by key.
 * UnloadCachedAssets is the one synchronous member.
 */
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.GameSdk.V1.Interfaces
{
    public interface IContentFactory
    {
        void UnloadCachedAssets();

        IPromise<T> Load<T>(IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object;

        IPromise<T[]> LoadSubAssets<T>(IContentItemPayload contentItemPayload)
            where T : UnityEngine.Object;

        IPromise<IGameSoundBank> LoadSoundBank(IContentItemPayload soundBankContentItem);

        /// <summary>
        /// Takes the bank's content item plus a sound name, so one bank payload serves many sounds.
        /// </summary>
        IPromise<IGameSound> LoadSound(
            IContentItemPayload soundBankContentItem,
            string soundName);

        IPromise<AssetBundle> LoadAssetBundle(string key);
    }
}
