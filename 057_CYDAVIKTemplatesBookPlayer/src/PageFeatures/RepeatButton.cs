/*
 * Base class for replay buttons. While a run is in progress, the button is the event system's
 * selected object, non-interactive, ignored by raycasts and shown with its selected sprite.
 * EndTask clears the selection, restores raycasts and shows the disabled sprite. Initialize hides
 * the button without a fade.
 */
using Cysharp.Threading.Tasks;
using UnityEngine.EventSystems;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public abstract class RepeatButton : InteractablePageFeature
    {
        public override UniTask Initialize()
        {
            base.Initialize();
            Hide(false);
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            EventSystem.current.SetSelectedGameObject(Button.gameObject);
            ToggleInteractivity(false);
            Button.image.raycastTarget = false;
            Button.image.sprite = Button.spriteState.selectedSprite; 
            await base.StartTask();
            
        }

        public override async UniTask EndTask()
        {           
            EventSystem.current.SetSelectedGameObject(null);
            Button.image.raycastTarget = true;
            Button.image.sprite = Button.spriteState.disabledSprite;
            await base.EndTask();
        }
    }
}
