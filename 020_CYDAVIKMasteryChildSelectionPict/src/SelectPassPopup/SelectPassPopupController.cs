/*
 * Runs the login gate, where a student picks their picture password from a grid. Each time the
 * popup is enabled it builds the avatar. If the selected profile has no password (-1), it replaces
 * itself with the set-password menu. Otherwise it plays a prompt, wires the grid buttons and fills
 * them with a shuffled run of picture numbers that includes the correct one. A correct pick raises
 * the shared success event. A wrong pick reshuffles the grid, and the third wrong pick opens the
 * failed-password popup and hides this one. The shown numbers, the chosen number and the fail
 * count live on the view.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.ChildSelection.PicturePassword.Events;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SelectPassPopup
{
    public class SelectPassPopupController : MonoBehaviour
    {
        [SerializeField]
        private SelectPassPopupView _view;

        private const string _setPasswordMenuPrefabKey = "SetPasswordMenu";
        private const string _failedPasswordPopupPrefabKey = "FailedPasswordPopup";
        private const string _selectYourPassword = "SELECT YOUR PASSWORD";
        private const string _oopsWrongPictureTryAgain = "OOPS WRONG PICTURE TRY AGAIN";
        /// <summary>
        /// Sprite keys use 1-based numbers, so picture 1 loads picturePass_1.
        /// </summary>
        private const string _passwordKeyString = "picturePass_{0}";
        /// <summary>
        /// Picture numbers run from 1 to 12, and the displayed run wraps around within this range.
        /// </summary>
        private const int _picturePasswordCount = 12;
        private const string _selectPictureVoAddressableKey = "narr_SelectPic";
        private const string _oopsVoAddressableKey = "narr_Oops";
        private const string _chosenFromRoster = "roster";
        
        private AddressableLoader _addressableLoader;
        private DiContainer _container;
        private PicturePasswordEvents _picturePasswordEvents;
        private AudioService.AudioService _audioService;
        private IUserSession _userSession;
        private IMasteryUIAvatarButtonService _masteryUIAvatarButtonService;
        private IMasteryApplicationAnalyticsService _masteryApplicationAnalyticsService;
        private readonly Color _wrongPictureColor = new Color32(206, 11, 36, 255);
        private StudentIconController _studentIconController;
        /// <summary>
        /// Holds the sprites for pictures 1 to 12 at indices 0 to 11. A sprite's index plus one is
        /// its picture number, which is how a clicked button's sprite is turned back into a number.
        /// </summary>
        private List<Sprite> _passwordImageIndexMapping = new List<Sprite>();
        private SoundPlayInstance _soundPlayInstance;

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader, DiContainer container, PicturePasswordEvents picturePasswordEvents, AudioService.AudioService audioService,
                                        IUserSessionService userSessionService,  IMasteryUIAvatarButtonService masteryUIAvatarButtonService, 
                                        IMasteryApplicationAnalyticsService masteryApplicationAnalyticsService)
        {
            _addressableLoader = addressableLoader;
            _container = container;
            _picturePasswordEvents = picturePasswordEvents;
            _audioService = audioService;
            _userSession = userSessionService.GetUserSession();
            _masteryUIAvatarButtonService = masteryUIAvatarButtonService;
            _masteryApplicationAnalyticsService = masteryApplicationAnalyticsService;
        }

        private void Start()
        {
            _view.LoginButton.onClick.AddListener(OnLoginButton);
            _view.CloseButton.onClick.AddListener(OnCloseButton);
        }

        /// <summary>
        /// Runs on every enable, so reopening the hidden popup resets the label, the fail count and
        /// the grid. Because of the awaits, the rest of this method finishes in later frames.
        /// </summary>
        private async void OnEnable()
        {
            if (_studentIconController == null)
            {
                await InitializeStudentController();
            }
            _studentIconController.SetupStudentProfile(_userSession.SelectedProfile);

            // -1 marks a profile that has no picture password yet.
            if (_userSession.SelectedProfile.PicturePassword == -1)
            {
                await InitializePasswordMenuView();
            }
            else
            {
                var selectPicVo = await _addressableLoader.LoadAssetAsync<AudioClip>(_selectPictureVoAddressableKey);
                _soundPlayInstance = _audioService.PlaySound(selectPicVo, MixerGroupNames.VO);

                // Listeners are cleared first so repeated enables don't stack handlers. Each
                // lambda captures its own button, because a foreach variable is fresh on each
                // iteration.
                foreach (var button in _view.Buttons)
                {
                    button.onClick.RemoveAllListeners();
                    button.onClick.AddListener(() => OnPasswordButton(button));
                }
                
                _view._failCount = 0;
                _view.InfoLabel.text = _selectYourPassword;
                _view.InfoLabel.color = Color.black;
                _view.InfoLabel.ForceMeshUpdate();
                
                // Order matters here: the displayed list must exist before LoadPasswordSprites
                // reads it, and PrepView hides any earlier selection and disables login.
                GenerateDisplayPasswordList();
                LoadPasswordSprites();
                PrepView();
            }
        }
        
        /// <summary>
        /// Creates the set-password menu under the same parent, then destroys this popup.
        /// </summary>
        private async Task InitializePasswordMenuView()
        {
            var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(_setPasswordMenuPrefabKey);
            _container.InstantiatePrefab(prefab, _view.transform.parent);
            Destroy(gameObject);
        }

        private async Task InitializeStudentController()
        {
            var studentController = await _masteryUIAvatarButtonService.CreateAndConfigureAvatarButton(_container, _view.StudentDock.transform, _userSession.SelectedProfile);
            _studentIconController = studentController;
        }

        private void PrepView()
        {
            _view.LoginButton.interactable = false;
            _view.SelectionImage.SetActive(false);
        }

        public void OnDestroy()
        {
            _view.LoginButton.onClick.RemoveListener(OnLoginButton);
            _view.CloseButton.onClick.RemoveListener(OnCloseButton);

            foreach (var button in _view.Buttons)
            {
                button.onClick.RemoveListener(() => OnPasswordButton(button));
            }
        }

        private async void OnLoginButton()
        {
            // Both values are 1-based, so they can be compared directly. For example, picking the
            // sprite at mapping index 4 gives 5.
            if (_view._selectedPasswordIndex == _userSession.SelectedProfile.PicturePassword)
            {
                _soundPlayInstance?.Stop();
                _masteryApplicationAnalyticsService.DispatchApplicationStudentPPGateEvent(_userSession.Id, _view._selectedPasswordIndex, true);
                _masteryApplicationAnalyticsService.DispatchUserLoggedInEvent(_userSession.Id, _chosenFromRoster);
                _picturePasswordEvents.PicturePasswordSuccessEvent.RaiseEvent();
            }
            else
            {
                // The count lives on the view and is reset to 0 in OnEnable.
                _view._failCount++;
                _view.LoginButton.interactable = false;
                _view.SelectionImage.SetActive(false);
                
                _masteryApplicationAnalyticsService.DispatchApplicationStudentPPGateEvent(_userSession.Id, _view._selectedPasswordIndex, false);
                
                // The first and second failures reshuffle; the third opens the failed-password
                // popup.
                if (_view._failCount < 3)
                {
                    _soundPlayInstance?.Stop();
                    var opps = await _addressableLoader.LoadAssetAsync<AudioClip>(_oopsVoAddressableKey);
                    _soundPlayInstance = _audioService.PlaySound(opps, MixerGroupNames.VO);
                    
                    _view.InfoLabel.text = _oopsWrongPictureTryAgain;
                    _view.InfoLabel.color = _wrongPictureColor;
                    _view.InfoLabel.ForceMeshUpdate();
                    
                    // Only the order changes, not which numbers are shown, so the correct picture
                    // is still on the grid.
                    RandomizePasswordIndexOrder();

                    LoadPasswordSprites();
                }
                else
                {
                    var prefab = await _addressableLoader.LoadAssetAsync<GameObject>(_failedPasswordPopupPrefabKey);
                    _container.InstantiatePrefab(prefab, _view.transform.parent);
                    // Hides the popup rather than destroying it, so the next enable starts again
                    // with a fresh count.
                    OnCloseButton();
                }
            }
        }

        private void OnCloseButton()
        {
            _soundPlayInstance?.Stop();
            gameObject.SetActive(false);
        }

        private void OnPasswordButton(Button selected)
        {
            _view.SelectionImage.SetActive(true);
            _view.SelectionImage.transform.position = selected.transform.position;
            // IndexOf finds the sprite's slot in the 12-entry mapping, and +1 turns that slot into
            // the 1-based number. A sprite that isn't found gives -1 + 1 = 0.
            _view._selectedPasswordIndex = _passwordImageIndexMapping.IndexOf(selected.image.sprite) + 1;
            _view.LoginButton.interactable = true;
        }
        
        /// <summary>
        /// Callers don't await this. On first use, the button sprites are set only after all 12
        /// loads finish. After that the mapping is reused for later enables and reshuffles.
        /// </summary>
        private async void LoadPasswordSprites()
        {
            if (_passwordImageIndexMapping.Count == 0)
            {
                // Pre-sized with 12 nulls so entries can be assigned by index.
                _passwordImageIndexMapping = new List<Sprite>(new Sprite[_picturePasswordCount]);
                Sprite[] sprites = new Sprite[_picturePasswordCount];
                
                for (var i = 0; i < _picturePasswordCount; i++)
                {
                    var passwordKey = string.Format(_passwordKeyString, i + 1);
                    Sprite result = await _addressableLoader.LoadAssetAsync<Sprite>(passwordKey);
                    sprites[i] = result;
                    _passwordImageIndexMapping[i] = result;
                }
            }
            
            for (var i = 0; i < _view.Buttons.Length; i++)
            {
                // Display numbers are 1-based, hence the -1 when indexing the mapping.
                _view.Buttons[i].image.sprite = _passwordImageIndexMapping[_view._passwordIndexesToDisplay[i] - 1];
            }
        }

        private void GenerateDisplayPasswordList()
        {
            _view._passwordIndexesToDisplay = new int[_view.Buttons.Length];

            for (var i = 0; i < _view._passwordIndexesToDisplay.Length; i++)
            {
                // Numbers run consecutively from the password and wrap past 12, so the correct
                // picture is always in the first slot before the shuffle. For example, password 11
                // with 4 buttons gives (11+0-1)%12+1=11, then 12, then (11+2-1)%12+1=1, then 2.
                var newIndex = (_userSession.SelectedProfile.PicturePassword + i - 1) % _picturePasswordCount + 1;
                _view._passwordIndexesToDisplay[i] = newIndex;
            }

            RandomizePasswordIndexOrder();
        }

        /// <summary>
        /// Walks from the last slot down to the first, swapping each slot with one drawn from the
        /// whole array. The int overload of Random.Range excludes the upper bound, so each pick is
        /// between 0 and Length-1.
        /// </summary>
        private void RandomizePasswordIndexOrder()
        {
            var indexRemaining = _view._passwordIndexesToDisplay.Length;
            while (indexRemaining > 0)
            {
                indexRemaining--;
                var randPickedIndex = Random.Range(0, _view._passwordIndexesToDisplay.Length);
                (_view._passwordIndexesToDisplay[indexRemaining], _view._passwordIndexesToDisplay[randPickedIndex]) =
                    (_view._passwordIndexesToDisplay[randPickedIndex], _view._passwordIndexesToDisplay[indexRemaining]);
            }
        }
    }
}
