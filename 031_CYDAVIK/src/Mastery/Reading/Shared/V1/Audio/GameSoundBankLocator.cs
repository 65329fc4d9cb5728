/*
 * Maps sound bank keys to content items, which must be cached first. Each bank is loaded through
 * the content factory and then kept by key for lookups. LoadBank returns an already loaded bank at
 * once. It fails when no item is cached for the key, and otherwise stores the bank when the
 * factory's load resolves.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Audio
{
    /// <summary>
    /// Loads the sound banks of the cached content items through the content factory and keeps the
    /// loaded ones by key.
    /// </summary>
    public class GameSoundBankLocator : IGameSoundBankLocator
    {
        [Inject]
        private IContentFactory _contentFactory;

        private readonly Dictionary<string, IContentItemPayload> _contentItems = new Dictionary<string, IContentItemPayload>();
        private readonly Dictionary<string, IGameSoundBank> _loadedBanks = new Dictionary<string, IGameSoundBank>();

        public void CacheContentItem(string soundBankKey, IContentItemPayload soundBankContentItem)
        {
            // A repeated key replaces the earlier item; a bank already loaded under that key stays
            // loaded and keeps being returned.
            _contentItems[soundBankKey] = soundBankContentItem;
        }

        public IPromise<IGameSoundBank> LoadBank(string soundBankKey)
        {
            // The null check comes first because Dictionary lookups throw on a null key.
            if (soundBankKey != null && _loadedBanks.TryGetValue(soundBankKey, out IGameSoundBank loadedBank))
            {
                return Promise<IGameSoundBank>.Resolved(loadedBank);
            }
            if (soundBankKey == null || !_contentItems.TryGetValue(soundBankKey, out IContentItemPayload contentItem))
            {
                return Promise<IGameSoundBank>.Failed(new Exception("GameSoundBankLocator: no content item cached for sound bank " + soundBankKey));
            }
            // Nothing tracks loads in progress, so two calls before the first load resolves both
            // reach the factory, and the later result replaces the stored bank.
            return _contentFactory.LoadSoundBank(contentItem).Then(soundBank => _loadedBanks[soundBankKey] = soundBank);
        }

        public IGameSoundBank GetLoadedBank(string soundBankKey)
        {
            return soundBankKey != null && _loadedBanks.TryGetValue(soundBankKey, out IGameSoundBank soundBank) ? soundBank : null;
        }

        public bool IsBankLoaded(string soundBankKey)
        {
            return GetLoadedBank(soundBankKey) != null;
        }

        /// <summary>
        /// The first loaded bank holding the sound, or null.
        /// </summary>
        public string GetBankWithSound(string soundKey)
        {
            // Dictionary enumeration order is not guaranteed, so when several banks hold the
            // sound, which key comes back is not fixed.
            foreach (KeyValuePair<string, IGameSoundBank> bank in _loadedBanks)
            {
                if (bank.Value.HasSound(soundKey))
                {
                    return bank.Key;
                }
            }
            return null;
        }
    }
}
