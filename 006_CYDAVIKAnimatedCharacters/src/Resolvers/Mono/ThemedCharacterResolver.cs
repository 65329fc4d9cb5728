/*
 * Resolver like the standard one, except its CharacterAssetLoader takes the injected ThemeService
 * as the IAddressableLoader, so resource locations and assets come through that service.
 */
using CYDAVIK.AnimatedCharacters.Internal;
using CYDAVIK.ThemeService;
using Zenject;

namespace CYDAVIK.AnimatedCharacters.Resolvers.Mono
{
    public sealed class ThemedCharacterResolver : BaseCharacterResolver
    {
        CharacterAssetLoader _characterAssetLoader;

        [Inject]
        void SetDependencies(ThemeService.ThemeService themeService)
        {
            // Any earlier loader is disposed, so a repeat injection leaves a single loader.
            _characterAssetLoader?.Dispose();
            _characterAssetLoader = null;

            _characterAssetLoader = new CharacterAssetLoader(themeService, _labels, _mergeMode);

            LocateResources();
        }


        internal override CharacterAssetLoader GetCharacterLoader()
        {
            return _characterAssetLoader;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            _characterAssetLoader?.Dispose();
            _characterAssetLoader = null;
        }
    }
}
