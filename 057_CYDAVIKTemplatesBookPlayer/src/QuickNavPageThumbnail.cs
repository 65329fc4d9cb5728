using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using CYDAVIK.AddressableLoadingFramework.Loaders;

namespace CYDAVIK.TemplatesBookPlayer {
    /// <summary>
    /// A QuickNav page thumbnail.
    /// </summary>
    public class QuickNavPageThumbnail : MonoBehaviour
    {
        [SerializeField]
        private Button _button;
        
        [SerializeField]
        private int _pageId;
        public int PageId => _pageId;

        [SerializeField]
        private string _thumbnailAddressableKey = string.Empty;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private CanvasGroup _icon;
        
        [SerializeField]
        private TextMeshProUGUI _number;

        [SerializeField]
        private Image _selectedFrame;

        private const float _fadeTime = 0.2f;

        /// <summary>
        /// Initializes the thumbnail, loads the sprite from the key
        /// , and adds a listener to the open page button.
        /// </summary>
        public async void Init(UnityAction<int, bool> onClickCallback, AddressableLoader addressableLoader)
        {
            // The id is read when the button is clicked, so a later SetPageNumber changes which
            // page opens.
            _button.onClick.AddListener(() => onClickCallback(_pageId, true));

            _selectedFrame.gameObject.SetActive(false);

            // Runs after Init returns because the method is async void; callers cannot wait for
            // the sprite or catch load errors.
            Sprite thumbnail = await addressableLoader.LoadAssetAsync<Sprite>(_thumbnailAddressableKey);
            if (thumbnail != null)
            {
                _image.sprite = thumbnail;
            }
            else
            {
                Debug.LogWarning($"Page Thumbnail with key {_thumbnailAddressableKey} cannot be found.");
            }
        }

        /// <summary>
        /// Sets the page number for the thumbnail.
        /// </summary>
        public void SetPageNumber(int pageId, string thumbnailAddressableKey)
        {
            _pageId = pageId;
            // Page ids are zero-based while the label is one-based, so id 0 shows "1".
            _number.text = (_pageId + 1).ToString();
            _thumbnailAddressableKey = thumbnailAddressableKey;
        }

        /// <summary>
        /// Gets the rect transform for the thumbnail button.
        /// </summary>
        public RectTransform RectTransform => GetComponent<RectTransform>();

        /// <summary>
        /// Toggles the interactivity of the thumbnail button.
        /// </summary>
        public void ToggleInteractivity(bool turnOn)
        {
            _button.interactable = turnOn;
        }

        /// <summary>
        /// Toggles the visibility of the icon.
        /// </summary>
        public async UniTask ToggleIcon(bool isVisible) => await _icon.DOFade(isVisible ? 1 : 0, _fadeTime).AsyncWaitForCompletion();

        /// <summary>
        /// Toggles the highlight of the thumbnail.
        /// </summary>
        public void ToggleHighlight(bool isSelected)
        {
            if (isSelected)
            {
                // Alpha is reset to 1 first because the previous un-highlight faded the frame to
                // zero without deactivating it.
                _selectedFrame.SetAlpha(1);
                _selectedFrame.gameObject.SetActive(true);
                _selectedFrame.transform.localScale =  Vector3.one;
                _selectedFrame.PopOpen(Vector3.one, 1.05f, 0.5f);
            }
            else
            {
                // The frame is only faded out and left active.
                _selectedFrame.DOFade(0, 0.15f);
            }
        }
    }
}
