/*
 * A word button that opens a VocabPopOverContent popup when started and ends when the popup raises
 * its OnEnded event. The button stays non-interactive from Initialize and while the popup is open,
 * and EndTask turns interactivity back on. Initialize must run before the popup ends, because the
 * end handler is subscribed there.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class VocabPopOverButton : InteractablePageFeature
    {
        [SerializeField] private VocabPopOverContent _popUpContent;
        private Tweener _fadeTween;

        public override bool ShouldHideOtherFeaturesWhenTapped => false;

        public override UniTask Initialize()
        {
            base.Initialize();
            // Subscribes once per Initialize call; calling Initialize twice would add the handler
            // twice and end the button twice.
            _popUpContent.OnEnded += OnPopupContentEnded;
            Hide(false);
            ToggleInteractivity(false);
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            ToggleInteractivity(false);
            base.StartTask();
            try{
                Hide(false);
                await _popUpContent.StartTask();
            }
            catch(Exception e)
            {
                Debug.LogError(e);
            }

        }

        public override UniTask EndTask()
        {
            ToggleInteractivity(true);
            return base.EndTask();
        }
        
        /// <summary>
        /// An async void event handler, so no caller observes exceptions thrown by EndTask here.
        /// </summary>
        private async void OnPopupContentEnded(PageFeature feature)
        {
            await EndTask();
        }
    }
}
