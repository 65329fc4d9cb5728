/*
 * A word button that plays its assigned clip when started and ends when that clip finishes. Pause,
 * Resume and Cancel act on the current sound instance before calling the base class. The button is
 * set non-interactive on Initialize and again on each start.
 */
using System;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using Zenject;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class StretchWordButton : InteractablePageFeature
    {
        [Inject] private ITemplatesAudioService _audioService;
        
        private string _word;
        
        [SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceT<AudioClip> _audioClip;

        /// <summary>
        /// Null until the first PlayAudio call returns, so Pause, Resume and Cancel check it before
        /// use; each start replaces it.
        /// </summary>
        private SoundPlayInstance _soundplayInstance;
        
        private Tweener _fadeTween;
        
        public override bool ShouldHideOtherFeaturesWhenTapped => false;
        
       

        public override UniTask Initialize()
        {
            base.Initialize();
            // Passes false for fadeOff, so the initial hide is requested without a fade.
            Hide(false);
            ToggleInteractivity(false);
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            await base.StartTask();
            try{
                
                ToggleInteractivity(false);
                var soundInst = await _audioService.PlayAudio(_audioClip);
                _soundplayInstance = soundInst;
                // The feature ends when the clip finishes; a missing sound instance or an
                // exception from PlayAudio is logged and the feature ends at once.
                _soundplayInstance.AddSoundCompleteListener(soundInstance => { EndTask(); });
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
                EndTask();
            }
        }

        public override void Pause()
        {
            // Pauses the clip before the base pause; the null check covers a pause that comes
            // before any clip has started.
            _soundplayInstance?.Pause();
            base.Pause();
        }

        public override void Resume()
        {
            _soundplayInstance?.UnPause();
            base.Resume();
        }

        public override async UniTask Cancel()
        {
            // Stops the current clip, if any, before the base cancel runs.
            _soundplayInstance?.Stop();
            base.Cancel();
        }
    }
}
