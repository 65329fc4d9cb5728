/*
 * Text box variant holding a serialized cursor zone container; its Initialize does no work and
 * completes at once.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class ManualHighlightTextBox : TextBox
    {
        [SerializeField]
        private Transform _cursorZoneContainer;

        public override UniTask Initialize()
        {
            return UniTask.CompletedTask;
        }
    }
}
