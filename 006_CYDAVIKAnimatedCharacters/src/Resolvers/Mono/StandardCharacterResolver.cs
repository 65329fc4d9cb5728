/*
 * Resolver that loads its character through the injected AddressableLoader, using the serialized
 * labels and merge mode.
 */
using CYDAVIK.AnimatedCharacters.Internal;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Zenject;

namespace CYDAVIK.AnimatedCharacters.Resolvers.Mono
{
    public sealed class StandardCharacterResolver : BaseCharacterResolver
    {
        CharacterAssetLoader _characterAssetLoader;


        [Inject]
        void SetDependencies(AddressableLoader addressableLoader)
        {
           
            // Re-injection replaces any earlier loader, so only one loader is alive.
            _characterAssetLoader?.Dispose();
            _characterAssetLoader = null;

            // The loader copies _labels, so disposing it leaves this serialized list intact.
            _characterAssetLoader = new CharacterAssetLoader(addressableLoader, _labels, _mergeMode);

            // Starts fetching resource locations right away, so a LoadAsset that comes after the
            // fetch finishes can skip that step.
            LocateResources();
        }


        internal override CharacterAssetLoader GetCharacterLoader()
        {
            return _characterAssetLoader;
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Base OnDestroy runs first, so the resolver is deregistered before the loader is
            // released.
            _characterAssetLoader?.Dispose();
            _characterAssetLoader = null;
        }
    }
}
