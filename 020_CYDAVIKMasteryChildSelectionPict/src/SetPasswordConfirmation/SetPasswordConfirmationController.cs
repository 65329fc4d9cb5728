/*
 * Asks the student to confirm a newly chosen picture and then saves it. Start wires the yes and no
 * buttons and builds the avatar. It then sets a started flag and calls OnEnable itself, so the
 * voice prompt and the picture update run on the first show and on every later re-enable, but not
 * before Start. Yes shows a loading overlay and sends the number through the API processor. On
 * success it stores the number in the session, hides the view and raises the success event; on
 * failure it opens the failed-request popup inside this view. No stops the prompt and hides the
 * view.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Events;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.PasswordAPI;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SetPasswordConfirmation
{
    public class SetPasswordConfirmationController : MonoBehaviour
    {
        [SerializeField]
        private SetPasswordConfirmationView _view;

        private const string _failedAPIRequestPopupPrefabKey = "FailedAPIRequestPopup";
        private const string _wantPictureVoAddressableKey = "narr_WantPicture";
        
        private AddressableLoader _addressableLoader;
        private DiContainer _container;
        private PicturePasswordEvents _picturePasswordEvents;
        private AudioService.AudioService _audioService;
        private StudentIconController _studentIconController;
        private IUserSession _userSession;
        private PicturePasswordAPIProcessor _picturePasswordAPIProcessor;
        private IMasteryUIAvatarButtonService _masteryUIAvatarButtonService;
        private SoundPlayInstance _wantPictureVoSoundPlayInstance;
        /// <summary>
        /// Stays false until Start finishes, so the first OnEnable, which Unity calls before Start,
        /// returns early.
        /// </summary>
        private bool _started;

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, DiContainer container, PicturePasswordEvents picturePasswordEvents, AudioService.AudioService audioService,
                                        IUserSessionService userSessionService, PicturePasswordAPIProcessor picturePasswordAPIProcessor, 
                                        IMasteryUIAvatarButtonService masteryUIAvatarButtonService)
        {
            _addressableLoader = addressableLoader;
            _container = container;
            _picturePasswordEvents = picturePasswordEvents;
            _audioService = audioService;
            _userSession = userSessionService.GetUserSession();
            _picturePasswordAPIProcessor = picturePasswordAPIProcessor;
            _masteryUIAvatarButtonService = masteryUIAvatarButtonService;
        }

        private async void Start()
        {
            _view.YesButton.onClick.AddListener(OnConfirm);
            _view.NoButton.onClick.AddListener(OnDecline);

            if (_studentIconController == null)
            {
                var currentProfile = await _masteryUIAvatarButtonService.CreateAndConfigureAvatarButton(_container, _view.StudentDock.transform, _userSession.SelectedProfile);
                _studentIconController = currentProfile;
            }
            _studentIconController.SetupStudentProfile(_userSession.SelectedProfile);
            
            _started = true;
            // This manual call stands in for the first OnEnable, which the flag skipped.
            OnEnable();
        }

        private async void OnEnable()
        {
            if (!_started)
            {
                return;
            }
            var wantPictureVo = await _addressableLoader.LoadAssetAsync<AudioClip>(_wantPictureVoAddressableKey);
            _wantPictureVoSoundPlayInstance = _audioService.PlaySound(wantPictureVo, MixerGroupNames.VO);
            // The menu sets ConfirmationImage before reactivating the view, so copying it here on
            // enable shows the latest pick.
            _view.PicturePassImage.sprite = _view.ConfirmationImage;
        }

        private void OnDestroy()
        {
            _view.YesButton.onClick.RemoveListener(OnConfirm);
            _view.NoButton.onClick.RemoveListener(OnDecline);
        }

        private async void OnConfirm()
        {
            _wantPictureVoSoundPlayInstance?.Stop();
            // The overlay is placed under this object's parent, beside the confirmation rather
            // than inside it.
            var loadingPrefab = await _addressableLoader.LoadAssetAsync<GameObject>("MasteryUI_CanvasLoadingOverlay");
            GameObject loadingOverlay = _container.InstantiatePrefab(loadingPrefab, transform.parent);
            
            // SavePicturePassword catches its own exceptions, so a failure arrives here as Success
            // false rather than as a throw.
            var resultResponse = (await _picturePasswordAPIProcessor.SavePicturePassword(_view.ConfirmationPasswordID.ToString()));
            if (!resultResponse.Success)
            {
                Destroy(loadingOverlay);
                var failedPopupPrefab = await _addressableLoader.LoadAssetAsync<GameObject>(_failedAPIRequestPopupPrefabKey);
                // The overlay is removed first. The popup is parented to the view, which stays
                // active on this path, so the popup can show.
                _container.InstantiatePrefab(failedPopupPrefab, _view.transform);
                return;
            }
            
            Destroy(loadingOverlay);
            // The session is updated only after the server has accepted the save. Then the view
            // hides and the success event's listeners react.
            _userSession.UpdatePassword(_userSession.SelectedProfile.Id, _view.ConfirmationPasswordID);
            _view.gameObject.SetActive(false);
            _picturePasswordEvents.PicturePasswordSuccessEvent.RaiseEvent();
        }

        private void OnDecline()
        {
            _wantPictureVoSoundPlayInstance?.Stop();
            // Only hides the view; the menu reuses this instance on the next pick.
            _view.gameObject.SetActive(false);
        }
    }
}
