/*
 * Moves the feature to the first sibling slot at initialization, so it draws behind its sibling UI
 * elements.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class BackgroundImage : PageFeature
    {
        public override UniTask Initialize()
        {
            transform.SetAsFirstSibling();
            return UniTask.CompletedTask;
        }
    }
}
