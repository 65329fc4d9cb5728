/*
 * Common MonoBehaviour base that lets callers start loading on any of the obsolete resolvers
 * without knowing the asset type.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.AddressableLoadingFramework.Components
{
    [System.Obsolete("To Be Removed. Use Mono/Resolvers/BaseResolver.cs")]
    public abstract class BaseAddressableResolver : MonoBehaviour
    {
        public abstract UniTask LoadAddressableInternal();
    }
}
