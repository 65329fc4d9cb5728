/*
 * Base component for theme asset resolvers; LoadAsset is the public entry point and forwards to
 * the subclass's ActivateLoading.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.ThemeService.Mono.Resolvers
{
    public abstract class BaseResolver : MonoBehaviour
    {
        protected abstract UniTask ActivateLoading();

        public async UniTask LoadAsset() => await ActivateLoading();
    }
}
