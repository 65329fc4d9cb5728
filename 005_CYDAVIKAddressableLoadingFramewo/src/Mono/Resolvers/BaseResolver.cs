/*
 * Type-agnostic base for the resolvers. LoadAsset awaits the subclass's ActivateLoading, and the
 * two Configure overloads let a caller such as BaseDecorator supply the loader and, optionally,
 * the key.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.AddressableLoadingFramework.Mono.Resolvers
{
    public abstract class BaseResolver : MonoBehaviour
    {
        protected abstract UniTask ActivateLoading();

        public async UniTask LoadAsset()
        {
            await ActivateLoading();
        }

        public abstract UniTask Configure(IAddressableLoader addressableLoader);
        public abstract UniTask Configure(IAddressableLoader addressableLoader, string addressableKey);
    }
}
