/*
 * Creates tokens by resolving an addressable key from the token's size and type, loading that
 * prefab, instantiating it through the Zenject container under the given parent, then initializing
 * it with the data. A color picker held by the factory replaces a Random color with the next
 * unused concrete color, so colors repeat only after all have been handed out, until
 * ResetRandomlyExhaustiveColorList starts a new round.
 */
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.Reading.TokensService.Data;
using CYDAVIK.Reading.TokensService.Exceptions;
using CYDAVIK.Reading.TokensService.Helpers;
using Cysharp.Threading.Tasks;
using Zenject;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace CYDAVIK.Reading.TokensService.Services
{
    public class TokensFactory : ITokensFactory
    {
        #region Private Fields

        private AddressableLoader _addressableLoader;
        private DiContainer _container;
        
        private ExhaustiveRandomColorPicker _colorPicker = new ExhaustiveRandomColorPicker();

        #endregion

        #region Injection Methods

        [Inject]
        void InjectDependencies(AddressableLoader addressableLoader, DiContainer container)
        {
            _addressableLoader = addressableLoader;
            _container = container;
        }

        #endregion

        #region Public Methods

        public async UniTask<IToken> CreateToken(TokenData tokenData, Transform parentTransform)
        {
            return await CreateTheToken(tokenData, parentTransform);
        }

        #endregion
        
        #region Private Methods

        private async UniTask<IToken> CreateTheToken(TokenData tokenData, Transform parentTransform)
        {
            var tokenAddressableKey =
                TokenHelpers.DetermineTokenAddressableKey(tokenData.TokenSize, tokenData.TokenType);

            var loadedToken = await _addressableLoader.LoadAssetAsync<GameObject>(tokenAddressableKey,
                null, Addressables.MergeMode.Intersection);
            // A null load result ends creation with an exception naming the key, before anything
            // is instantiated.
            if (loadedToken == null)
            {
                throw new TokenServiceInvalidTokenSizeAddressableKeyException(tokenAddressableKey);
            }

            var instantiationPosition = Vector3.zero;

            var token = (_container.InstantiatePrefabForComponent<IToken>(loadedToken, instantiationPosition,
                Quaternion.identity, parentTransform));

            // The color is resolved before Init so the token's material lookup gets a concrete
            // color; it is written back into tokenData, so the caller's object no longer holds
            // Random.
            if (tokenData.TokenMaterialColor == TokenMaterialColor.Random)
            {
                tokenData.TokenMaterialColor = _colorPicker.ResolveRandomColor(tokenData.TokenMaterialColor);
            }
            token.Init(tokenData);
            
            return token;
        }
        
        public void ResetRandomlyExhaustiveColorList() => _colorPicker.ResetRandomlyExhaustiveColorList();

        #endregion
    }
}
