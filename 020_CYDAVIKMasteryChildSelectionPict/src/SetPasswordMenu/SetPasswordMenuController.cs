/*
 * Shows every picture as a button so a student without a password can choose one. Start loads one
 * sprite per button in order, assigns them, and binds each button to its 1-based number, then
 * plays the set-password prompt. Choosing a picture stops the prompt and shows a confirmation view
 * filled with that picture's sprite and number. The confirmation view is created on the first pick
 * and reused afterwards. Closing destroys the menu.
 */
using System.Collections.Generic;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.SetPasswordConfirmation;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SetPasswordMenu
{
    public class SetPasswordMenuController : MonoBehaviour
    {
        private const string _setPasswordConfirmationGameObjectName = "SetPasswordConfirmation";
        /// <summary>
        /// Same key pattern as the login gate, so button i shows picture i+1.
        /// </summary>
        private const string _passwordKeyString = "picturePass_{0}";
        private const string _setPasswordVoAddressableKey = "narr_SetPassword";

        [SerializeField] private SetPasswordMenuView _view;

        private AddressableLoader _addressableLoader;
        private DiContainer _container;
        private AudioService.AudioService _audioService;
        private int _selectedImage;
        private SetPasswordConfirmationView _setPasswordConfirmationView;
        private readonly List<Sprite> _passwordImageIndexMapping = new List<Sprite>();
        private SoundPlayInstance _setPasswordVoSoundPlayInstance;

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, DiContainer container, AudioService.AudioService audioService)
        {
            _addressableLoader = addressableLoader;
            _container = container;
            _audioService = audioService;
        }
        
        public async void Start()
        {
            _view.CloseButton.onClick.AddListener(OnClose);

            Sprite[] sprites = await LoadAllPasswords();
            // Unity's overloaded == compares equal to null once the object is destroyed, so this
            // stops if the menu was closed during the load.
            if (this == null) return;
            SetupPictures(sprites);

            var setPasswordVo = await _addressableLoader.LoadAssetAsync<AudioClip>(_setPasswordVoAddressableKey);
            if (this == null) return;
            _setPasswordVoSoundPlayInstance = _audioService.PlaySound(setPasswordVo, MixerGroupNames.VO);
        }

        public void OnDestroy()
        {
            _view.CloseButton.onClick.RemoveListener(OnClose);
        }

        private void OnClose()
        {
            _setPasswordVoSoundPlayInstance?.Stop();
            Destroy(gameObject);
        }

        private async UniTask<Sprite[]> LoadAllPasswords()
        {
            // One sprite per button, so the number of pictures offered follows the view's button
            // count.
            Sprite[] sprites = new Sprite[_view.Buttons.Length];
            
            for (var i = 0; i < sprites.Length; i++)
            {
                var passwordKey = string.Format(_passwordKeyString, i + 1);
                Sprite result = await _addressableLoader.LoadAssetAsync<Sprite>(passwordKey);
                sprites[i] = result;
                // The mapping is only appended to, so index i holds picture i+1 as long as this
                // runs once.
                _passwordImageIndexMapping.Add(result);
            }

            return sprites;
        }

        private void SetupPictures(Sprite[] sprites)
        {
            for (var i = 0; i < _view.Buttons.Length; i++)
            {
                _view.Buttons[i].image.sprite = sprites[i];
                // Copied into a local so each lambda keeps its own number; a for-loop variable is
                // shared across iterations and would end at its final value.
                var passwordValue = i + 1;
                _view.Buttons[i].onClick.AddListener(() => OnSelected(passwordValue));
            }
        }

        private async void OnSelected(int i)
        {
            _setPasswordVoSoundPlayInstance?.Stop();
            _selectedImage = i;

            // Created on the first pick and reused, so later picks only update its fields.
            if (_setPasswordConfirmationView == null)
            {
                var setPasswordConfirmationPrefab = await _addressableLoader.LoadAssetAsync<GameObject>(_setPasswordConfirmationGameObjectName);
                var instance = _container.InstantiatePrefab(setPasswordConfirmationPrefab, _view.transform);
                _setPasswordConfirmationView = instance.GetComponent<SetPasswordConfirmationView>();
            }
            // Converts the 1-based number back to a 0-based index: picking the third button gives
            // 3, which reads mapping entry 2.
            _setPasswordConfirmationView.ConfirmationImage = _passwordImageIndexMapping[_selectedImage - 1];
            _setPasswordConfirmationView.ConfirmationPasswordID = _selectedImage;
            // Reactivating the view runs the confirmation's OnEnable, which copies
            // ConfirmationImage into the displayed image.
            _setPasswordConfirmationView.gameObject.SetActive(true);
        }
    }
}
