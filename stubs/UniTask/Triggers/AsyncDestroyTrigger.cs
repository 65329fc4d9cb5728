// Stand-in for UniTask (Cysharp.Threading.Tasks.Triggers): a token canceled when a GameObject is destroyed.
using System.Threading;
using Cysharp.Threading.Tasks.Triggers;
using UnityEngine;

namespace Cysharp.Threading.Tasks.Triggers
{
    /// <summary>Added to a GameObject by GetCancellationTokenOnDestroy; cancels its token in OnDestroy.</summary>
    [DisallowMultipleComponent]
    public sealed class AsyncDestroyTrigger : MonoBehaviour
    {
        private readonly CancellationTokenSource _source = new CancellationTokenSource();

        public CancellationToken CancellationToken => _source.Token;

        private void OnDestroy()
        {
            _source.Cancel();
        }
    }
}

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskCancellationExtensions
    {
        public static CancellationToken GetCancellationTokenOnDestroy(this Component component)
        {
            if (component == null)
                return new CancellationToken(true);
            var trigger = component.GetComponent<AsyncDestroyTrigger>();
            if (trigger == null)
                trigger = component.gameObject.AddComponent<AsyncDestroyTrigger>();
            return trigger.CancellationToken;
        }
    }
}
