/*
 * An interactable page feature that starts hidden and does not hide other features when tapped.
 * Its task switches interactivity off, runs the base start and end, then switches it off again.
 */
using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class FinishBookButton : InteractablePageFeature
    {
        public override bool ShouldHideOtherFeaturesWhenTapped => false;

        public override UniTask Initialize()
        {
            base.Initialize();
            Hide();
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            ToggleInteractivity(false);
            await base.StartTask();

            //POST COMPLETE, DISABLE INTERACT.
            await base.EndTask();
            ToggleInteractivity(false);
        }
    }
}
