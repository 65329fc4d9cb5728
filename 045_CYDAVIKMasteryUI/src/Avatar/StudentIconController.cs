/*
 * Shows a student's name and avatar picture on a button. SetupStudentProfile sets the name label
 * straight away and starts loading the avatar sprite without waiting for it. The addressable
 * loader must be injected first, which happens when the button is instantiated through a
 * container.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.MasteryUserSession.Interfaces;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace CYDAVIK.MasteryUI.Avatar
{
    public class StudentIconController : MonoBehaviour
    {
        private AddressableLoader _addressableLoader;

        public Button StudentButton;

        [SerializeField]
        private Image _studentAvatar;
        [SerializeField]
        private TextMeshProUGUI _studentNameLabel;

        /// <summary>
        /// Index 7 gives "MasteryUIProduct_avatar_7".
        /// </summary>
        private const string AvatarKeyString = "MasteryUIProduct_avatar_{0}";

        [Inject]
        private void InjectDependencies(AddressableLoader addressableLoader)
        {
            _addressableLoader = addressableLoader;
        }

        public void SetupStudentProfile(IProfile profile)
        {
            SetStudentName(profile.Name);
            // This call is not awaited, so the method returns before the avatar sprite is shown.
            SetStudentAvatar(profile.Avatar);
        }

        private void SetStudentName(string studentName)
        {
            _studentNameLabel.text = studentName;
        }

        private async void SetStudentAvatar(int avatarIndex)
        {
            // Out-of-range values are clamped into 0 to 39; for example, -3 becomes 0 and 52
            // becomes 39.
            avatarIndex = Mathf.Clamp(avatarIndex, 0, 39);
            var avatarKey = string.Format(AvatarKeyString, avatarIndex);

            var avatarSprite = await _addressableLoader.LoadAssetAsync<Sprite>(avatarKey);
            _studentAvatar.sprite = avatarSprite;
        }
    }
}
