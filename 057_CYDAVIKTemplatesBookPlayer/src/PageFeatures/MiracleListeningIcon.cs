/*
 * A page feature with no setup of its own: Initialize completes immediately and the rest is
 * inherited.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class MiracleListeningIcon : PageFeature
    {
        public override UniTask Initialize()
        {
            return UniTask.CompletedTask;
        }
    }
}
