/*
 * Component with an inspector-set list of resolvers whose Load starts every resolver at once and
 * finishes when all have finished.
 */
using CYDAVIK.ThemeService.Mono.Resolvers;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDAVIK.ThemeService.Mono.Loaders
{
    public abstract class ThemeLoader : MonoBehaviour
    {
        [SerializeField] private List<BaseResolver> _themeResolvers;

        public async UniTask Load()
        {
            // ToArray forces the Select, so each LoadAsset starts here before anything is awaited.
            var tasks = _themeResolvers.Select(resolver => resolver
                    .LoadAsset())
                    .ToArray();

            if (tasks.Length == 0)
                return;

            await UniTask.WhenAll(tasks);
        }
    }
}
