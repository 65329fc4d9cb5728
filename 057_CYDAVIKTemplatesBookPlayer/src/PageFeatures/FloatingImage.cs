/*
 * Sets the RectTransform pivot to the top-left corner (0, 1) at initialization, so placement is
 * measured from that corner.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class FloatingImage : PageFeature
    {
        public override UniTask Initialize()
        {
            GetComponent<RectTransform>().pivot = new Vector2(0, 1);
            return UniTask.CompletedTask;
        }
    }
}
