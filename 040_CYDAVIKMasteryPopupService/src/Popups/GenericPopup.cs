/*
 * Drives the generic popup's prefab from a GenericPopupConfigData. Initialize stores the close
 * callback, wires the X button and applies the config. ShowPopup activates the object and starts
 * the voice-over chain without waiting on it. HidePopup runs once: it stops the voice-over,
 * deactivates the object and calls the close callback. UpdateData reapplies the config and
 * restarts the chain while the popup is shown. A generation counter ties this together:
 * StopVoiceOvers increments it, and any running chain sees a stale value after its next await and
 * quits.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CYDAVIK.MasteryPopupService.Popups
{
    /// <summary>
    /// The generic popup prefab's component: header, body, an icon, a close (X) button and one button per
    /// PopupButtonData made from an inactive template. Any button press closes the popup, then runs its action.
    /// While shown, the popup's voice-over and then each button's voice-over are read in turn.
    /// </summary>
    internal class GenericPopup : MonoBehaviour, IPopup, IPopupHandle
    {
        [SerializeField] private TMP_Text _headerText;
        [SerializeField] private TMP_Text _bodyText;
        [SerializeField] private Button _closeButton;
        // One per GenericPopupConfigData.PopupIconImage, in the enum's order.
        [SerializeField] private GameObject[] _iconImages;
        [SerializeField] private GenericPopupButton _buttonTemplate;
        [SerializeField] private Transform _buttonContainer;

        /// <summary>
        /// Built by ApplyConfig and destroyed and rebuilt each time it runs.
        /// </summary>
        private readonly List<GenericPopupButton> _buttons = new List<GenericPopupButton>();
        private AudioService.AudioService _audioService;
        private AddressableLoader _addressableLoader;
        private GenericPopupConfigData _configData;
        /// <summary>
        /// Set by Initialize and called with this popup when it is hidden.
        /// </summary>
        private UnityAction<IPopup> _closeAction;
        private SoundPlayInstance _voiceOver;
        /// <summary>
        /// Bumped by every stop. Each voice-over run keeps the value it started with and stops once
        /// the two differ.
        /// </summary>
        private int _voiceOverGeneration;
        /// <summary>
        /// Set once and never cleared here, so after a hide, presses and further hides do nothing.
        /// </summary>
        private bool _closed;

        [Zenject.Inject]
        private void InjectDependencies(AudioService.AudioService audioService, AddressableLoader addressableLoader)
        {
            _audioService = audioService;
            _addressableLoader = addressableLoader;
        }

        public UniTask Initialize(AbstractPopupConfigData popupConfigData, UnityAction<IPopup> closeAction)
        {
            _closeAction = closeAction;
            // Reads _configData at press time, so after UpdateData the X runs the newest
            // CloseButtonAction.
            _closeButton.onClick.AddListener(() => OnButtonPressed(_configData.CloseButtonAction));
            // A config of any other type throws InvalidCastException.
            ApplyConfig((GenericPopupConfigData)popupConfigData);
            return UniTask.CompletedTask;
        }

        public UniTask ShowPopup()
        {
            gameObject.SetActive(true);
            // The chain is not awaited, so ShowPopup returns at once.
            PlayVoiceOvers().Forget();
            return UniTask.CompletedTask;
        }

        public void HidePopup()
        {
            if (_closed)
            {
                return;
            }
            _closed = true;
            // The voice-over stops before the close callback runs.
            StopVoiceOvers();
            gameObject.SetActive(false);
            _closeAction?.Invoke(this);
        }

        public void Destroy()
        {
            // Unlike HidePopup, this never calls the close callback.
            StopVoiceOvers();
            Destroy(gameObject);
        }

        public UniTask UpdateData(AbstractPopupConfigData popupConfigData)
        {
            ApplyConfig((GenericPopupConfigData)popupConfigData);
            // Voice-over is replayed only while the popup is open and active.
            if (!_closed && gameObject.activeSelf)
            {
                PlayVoiceOvers().Forget();
            }
            return UniTask.CompletedTask;
        }

        public UniTask UpdatePopup(AbstractPopupConfigData popupConfigData) => UpdateData(popupConfigData);

        private void ApplyConfig(GenericPopupConfigData configData)
        {
            _configData = configData;
            _headerText.text = configData.HeaderText;
            _bodyText.text = configData.BodyText;
            for (int i = 0; i < _iconImages.Length; i++)
            {
                // Shows only the icon whose index equals the enum value, for example WARNING (1)
                // shows _iconImages[1].
                _iconImages[i].SetActive(i == (int)configData.PopupIconDefaultImage);
            }

            foreach (var button in _buttons)
            {
                // Unity removes destroyed objects at the end of the frame; the list is cleared now
                // so the rebuild starts empty.
                Destroy(button.gameObject);
            }
            _buttons.Clear();
            foreach (var buttonData in configData.PopupButtonDataList)
            {
                var button = Instantiate(_buttonTemplate, _buttonContainer);
                // Clones of the inactive template start inactive and have to be switched on.
                button.gameObject.SetActive(true);
                // Each lambda captures its own buttonData, because a C# foreach variable is fresh
                // on each pass.
                button.Setup(buttonData, () => OnButtonPressed(buttonData.ButtonAction));
                _buttons.Add(button);
            }
        }

        /// <summary>
        /// The popup is closed before the action runs, so the action sees it closed and may open another popup.
        /// </summary>
        private void OnButtonPressed(UnityAction action)
        {
            if (_closed)
            {
                return;
            }
            HidePopup();
            action?.Invoke();
        }

        private async UniTask PlayVoiceOvers()
        {
            // Stopping first bumps the generation and halts the previous clip, so only the newest
            // chain goes on.
            StopVoiceOvers();
            int generation = _voiceOverGeneration;
            // The popup's key comes first, then the buttons' keys in list order; null or empty
            // keys are skipped.
            var keys = new List<string> { _configData.PopupVoiceOverAddressableKey };
            keys.AddRange(_configData.PopupButtonDataList.Select(b => b.ButtonVoiceOverAddressableKey));
            foreach (var key in keys.Where(k => !string.IsNullOrEmpty(k)))
            {
                var clip = await _addressableLoader.LoadAssetAsync<AudioClip>(key);
                // Checked after the load, since a stop or a new run may have happened while it was
                // loading.
                if (generation != _voiceOverGeneration)
                {
                    return;
                }
                var finished = new UniTaskCompletionSource();
                _voiceOver = _audioService.PlaySound(clip, MixerGroupNames.VO);
                if (_voiceOver == null)
                {
                    // When no sound instance comes back, the chain moves straight to the next key.
                    continue;
                }
                // Either completion or a stop ends the wait; TrySetResult tolerates both firing.
                _voiceOver.AddSoundCompleteListener(_ => finished.TrySetResult())
                    .AddSoundStoppedListener(_ => finished.TrySetResult());
                await finished.Task;
                // A stop during the clip bumps the generation, so the chain ends here rather than
                // reading the next key.
                if (generation != _voiceOverGeneration)
                {
                    return;
                }
            }
        }

        private void StopVoiceOvers()
        {
            _voiceOverGeneration++;
            _voiceOver?.Stop();
            _voiceOver = null;
        }
    }
}
