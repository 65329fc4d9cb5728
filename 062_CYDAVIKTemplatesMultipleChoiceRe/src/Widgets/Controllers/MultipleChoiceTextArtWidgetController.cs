/*
 * Shows the round's prompt text on a label before running the shared multiple-choice
 * initialisation.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Data;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.Controllers
{
    public class MultipleChoiceTextArtWidgetController : MultipleChoiceWidgetController<MultipleChoiceTextArtWidgetData>
    {
        [SerializeField]
        private TextMeshPro _promptLabel;
        
        protected override async UniTask OnInit()
        {
            // The label is filled before the base initialisation runs.
            _promptLabel.text = Data.PromptText;
            await base.OnInit();
        }
        
        protected override Vector3 ItemScale => Vector3.one;
        protected override UniTask StartRound() => UniTask.CompletedTask;
    }
}
