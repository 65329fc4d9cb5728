/*
 * Image options get no extra child object and no reaction to select, unselect, correct or wrong
 * answers. The only behaviour is on reveal, where the correct option is selected through
 * SelectItem.
 */
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController
{
    public class ImageMultipleChoiceItemController : BaseMultipleChoiceItemController
    {
        protected override void AdditionalInit()
        {
            // no action
        }

        /// <summary>
        /// Returns null, since image options have no additional child object.
        /// </summary>
        protected override async UniTask<GameObject> SpawnAdditionalChildObject(MultipleChoiceOption option,
            Vector3 scale)
        {
            // no action
            return null;
        }

        protected override UniTask DoSelectionAction(MultipleChoiceInteractiveOption option)
        {
            // no action
            return UniTask.CompletedTask;
        }

        protected override UniTask DoUnselectAction(MultipleChoiceInteractiveOption option)
        {
            // no action
            return UniTask.CompletedTask;
        }

        protected override UniTask DoCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            // no action
            return UniTask.CompletedTask;
        }

        protected override UniTask DoWrongAnswerAction(MultipleChoiceInteractiveOption option)
        {
            // no action
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Revealing the correct answer selects that option, so the item's own selection look marks
        /// it instead of a separate animation.
        /// </summary>
        protected override UniTask DoShowCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            option.SelectItem();
            return UniTask.CompletedTask;
        }
    }
}
