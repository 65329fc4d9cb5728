/*
 * Presents each multiple-choice option as a 3D blurt character. The overridden hooks spawn the
 * character and animate it on select, unselect, correct, wrong and reveal. The blurt factory comes
 * from Zenject, and its randomly exhaustive list is reset in AdditionalInit. Each hook finds the
 * character with GetComponentInChildren on the option's game object.
 */
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController
{
    public class BlurtMultipleChoiceItemController : BaseMultipleChoiceItemController
    {
        private IBlurtFactory _blurtFactory;
        
        [Inject]
        private void InjectDependencies(IBlurtFactory blurtFactory)
        {
            _blurtFactory = blurtFactory;
        }

        protected override void AdditionalInit()
        {
            _blurtFactory.ResetRandomlyExhaustiveBlurtList();
        }

        protected override async UniTask<GameObject> SpawnAdditionalChildObject(
            MultipleChoiceOption multipleChoiceOption, Vector3 scale)
        {
            // Every option uses the same body (the first blurt type); options differ only by phoneme and scale.
            var blurtData = new BlurtData3D(BlurtType3d.Berry);
            blurtData.PhonemeType = multipleChoiceOption.PhonemeType;
            blurtData.Scale = scale;

            // The factory builds the model under _optionSpawnParent, and its game object is
            // returned as the option's extra child.
            var blurtModel = await _blurtFactory.CreateBlurt3d(_optionSpawnParent, blurtData);

            return blurtModel.gameObject;
        }

        /// <summary>
        /// A selected option switches to Triumph before the wiggle; the wiggle plays whether or not
        /// the option is selected.
        /// </summary>
        protected override async UniTask DoSelectionAction(MultipleChoiceInteractiveOption option)
        {
            var blurtScript = option.gameObject.GetComponentInChildren<Blurt>();
            if (option.IsSelected)
            {
                blurtScript.SetState(BlurtState.Triumph);
            }

            await blurtScript.PlayAnimation(BlurtAction.Wiggle, PhonemeType.None);
        }

        /// <summary>
        /// Returns the character to Idle; there is nothing to await, so it completes at once.
        /// </summary>
        protected override async UniTask DoUnselectAction(MultipleChoiceInteractiveOption option)
        {
            var blurtScript = option.gameObject.GetComponentInChildren<Blurt>();
            blurtScript.SetState(BlurtState.Idle);
            await UniTask.CompletedTask;
        }

        protected override async UniTask DoCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            var blurtScript = option.gameObject.GetComponentInChildren<Blurt>();
            await blurtScript.PlayAnimation(BlurtAction.Celebration,PhonemeType.None);
        }

        protected override async UniTask DoWrongAnswerAction(MultipleChoiceInteractiveOption option)
        {
            var blurtScript = option.gameObject.GetComponentInChildren<Blurt>();
            await blurtScript.PlayAnimation(BlurtAction.Frustration,PhonemeType.None);
        }

        /// <summary>
        /// Unlike the other hooks, this one checks for a missing blurt and then does nothing; no
        /// animation is awaited.
        /// </summary>
        protected override async UniTask DoShowCorrectAnswerAction(MultipleChoiceInteractiveOption option)
        {
            var blurtScript = option.gameObject.GetComponentInChildren<Blurt>();
            if (blurtScript != null)
            {
                blurtScript.SetState(BlurtState.Triumph);
            }

            await UniTask.CompletedTask;
        }
    }
}
