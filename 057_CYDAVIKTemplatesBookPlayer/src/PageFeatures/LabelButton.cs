/*
 * A tappable label that plays its voice-over clip when started and ends when that clip completes.
 * Show and Hide only restyle it: Show uses the highlighted sprite and bold text, and Hide uses the
 * disabled sprite and normal text. The label is made non-interactive on Initialize and again on
 * each start. A floating pointer can be switched on or off after a forced layout rebuild.
 */
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TextMeshProExtensions;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using TMPro;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace CYDAVIK.TemplatesBookPlayer.PageFeatures
{
    public class LabelButton : InteractablePageFeature
    {
        [Inject] public ITemplatesAudioService _audioService;
        [SerializeField] private int _labelId;
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private Image _playIcon;
        [SerializeField] private UILineRenderer _lineRenderer;
        [SerializeField] private FloatingPointer _pointer;
        
        [Header("Filled at Build Time")]
        [SerializeField]
        private UnityEngine.AddressableAssets.AssetReferenceT<AudioClip> _audioClip;

        /// <summary>
        /// Stays null until the first PlayAudio call returns, which is why Cancel checks it before
        /// stopping; each start replaces it.
        /// </summary>
        private SoundPlayInstance _soundplayInstance;
        
        public override bool ShouldHideOtherFeaturesWhenTapped => false;
        
        public int LabelId => _labelId;

        public override UniTask Initialize()
        {
            base.Initialize();
            Hide(true);
            ToggleInteractivity(false);
            // Recomputes this RectTransform's layout immediately rather than at the next layout
            // pass, so sizes that depend on the text are current straight after Initialize.
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            return UniTask.CompletedTask;
        }

        public override async UniTask StartTask()
        {
            await base.StartTask();
            try{
                
                // Puts the label back into its unhighlighted style and blocks further taps before
                // the clip is requested.
                Hide(true);
                ToggleInteractivity(false);
                var soundInst = await _audioService.PlayAudio(_audioClip);
                _soundplayInstance = soundInst;
                // The feature ends when the clip finishes; an exception from PlayAudio is
                // logged and the feature ends at once.
                _soundplayInstance.AddSoundCompleteListener(soundInstance => { EndTask(); });
            }
            catch(System.Exception e)
            {
                Debug.LogError(e);
                EndTask();
            }
        }

        /// <summary>
        /// Pause and Resume are empty here: they neither pause the sound instance nor call the base
        /// class.
        /// </summary>
        public override void Pause()
        {
        }

        public override void Resume()
        {
        }

        public override UniTask Cancel()
        {
            _soundplayInstance?.Stop();
            return base.Cancel();
        }

        public override UniTask Show(bool fadeOn = false)
        {
            Button.image.sprite = Button.spriteState.highlightedSprite;
            _text.fontStyle = FontStyles.Bold;
            base.Show(fadeOn);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Changes only the sprite and the font style and does not call the base Hide, so the
        /// fadeOff argument has no effect.
        /// </summary>
        public override UniTask Hide(bool fadeOff = true)
        {
            Button.image.sprite = Button.spriteState.disabledSprite;
            _text.fontStyle = FontStyles.Normal;
            return UniTask.CompletedTask;
        }

        public void TogglePointer(bool turnOn)
        {
            //Rebuild
            LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
            
            // The layout is rebuilt first so that the label's size is current when the pointer is
            // toggled.
            _pointer.ToggleEnabled(turnOn);
        }

        
    }
}
