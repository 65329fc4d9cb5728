/*
 * Shows a popup after a student has picked the wrong picture too many times. On Start it wires the
 * confirm button, builds the selected student's avatar button inside the view's profile slot, then
 * loads the narration clip named by the key constant and plays it on the VO mixer group. The user
 * session is fetched once, at injection time. Confirming destroys the popup, and OnDestroy stops
 * the clip and unhooks the button.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using UnityEngine;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.FailedPasswordPopup
{
    public class FailedPasswordPopupController : MonoBehaviour
    {
        [SerializeField]
        private FailedPasswordPopupView _view;

        private const string _askTeacherVoAddressableKey = "narr_AskTeacher";
        
        private AddressableLoader _addressableLoader;
        private DiContainer _container;
        private AudioService.AudioService _audioService;
        private StudentIconController _studentIconController;
        private IUserSession _userSession;
        private IMasteryUIAvatarButtonService _masteryUIAvatarButtonService;
        private SoundPlayInstance _askTeacherSoundPlayInstance;

        /// <summary>
        /// Zenject calls this when the prefab is instantiated, before Start, so every field is set
        /// by the time Start reads it.
        /// </summary>
        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, DiContainer container, AudioService.AudioService audioService, IUserSessionService userSessionService,
                                        IMasteryUIAvatarButtonService masteryUIAvatarButtonService)
        {
            _addressableLoader = addressableLoader;
            _container = container;
            _audioService = audioService;
            _userSession = userSessionService.GetUserSession();
            _masteryUIAvatarButtonService = masteryUIAvatarButtonService;
        }
        
        private async void Start()
        {
            _view.ConfirmButton.onClick.AddListener(OnConfirm);
            
            // The avatar button is created only once, but SetupStudentProfile runs every time so
            // it reflects the current SelectedProfile.
            if (_studentIconController == null)
            {
                var currentProfile = await _masteryUIAvatarButtonService.CreateAndConfigureAvatarButton(_container, _view.StudentProfile.transform, _userSession.SelectedProfile);
                _studentIconController = currentProfile;
            }
            _studentIconController.SetupStudentProfile(_userSession.SelectedProfile);

            var askTeacherVo = await _addressableLoader.LoadAssetAsync<AudioClip>(_askTeacherVoAddressableKey);
            _askTeacherSoundPlayInstance = _audioService.PlaySound(askTeacherVo, MixerGroupNames.VO);
        }
        
        private void OnDestroy()
        {
            // Null-conditional because the popup can be destroyed before the clip has finished
            // loading and started playing.
            _askTeacherSoundPlayInstance?.Stop();
            _view.ConfirmButton.onClick.RemoveListener(OnConfirm);
        }

        private void OnConfirm()
        {
            Destroy(gameObject);
        }
    }
}
