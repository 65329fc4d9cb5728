/*
 * Runs a quick-navigation feature: a panel of page thumbnails slides up from below over a dimmed
 * background, and tapping a thumbnail opens that page in a view container that zooms out of the
 * thumbnail. Initialize wires the main button, the close button and every thumbnail, whose clicks
 * route to OpenPage. A main button click opens the panel through StartTask when no page is open,
 * or closes the open page otherwise; the close button ends the feature, which slides the panel
 * away. OpenPage sets _activeThumbnail and _activePage, and ClosePage or CloseQuickNavPanel clears
 * them. SetBackButtonCallback and GetNewPage must be assigned before the panel or a page is
 * opened, since both are invoked without a null check.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// Interactable PageFeature that represents the QuickNav page navigation button.
    /// </summary>
    public class QuickNavButton : InteractablePageFeature
    {
        /// <summary>
        /// Filled by InjectDependencies; the loader is handed to each thumbnail in Initialize so it
        /// can load its sprite.
        /// </summary>
        private AddressableLoader _addressableLoader;
        private ITemplatesAudioService _audioService;

        /// <summary>
        /// Function to get a new page based on a numerical page ID.
        /// </summary>
        public Page.GetNewPageDelegate GetNewPage;

        /// <summary>
        /// Action to be called when the user taps to open the QN panel.
        /// </summary>
        public Action OnTapToOpen;
        
        /// <summary>
        /// Action that is called to toggle the back button on or off. The back button is
        /// toggled off when the QN panel opens and toggled back on when the QN panel is closed.
        /// </summary>
        private Action<bool> _toggleBackButton;
        
        /// <summary>
        /// The button the user can tap to close the QN panel.
        /// This button turns into a back button when the user is reviewing a page.
        /// </summary>
        [SerializeField]
        private Button _closeButton;
        
        /// <summary>
        /// The black background image, faded in behind the QN panel.
        /// </summary>
        [SerializeField]
        private Image _blackFade;

        /// <summary>
        /// The root container for the QN panel. This container is used to show/hide the panel.
        /// </summary>
        [SerializeField]
        private RectTransform _quickNavPanelContainer;
        
        /// <summary>
        /// The container where the QN thumbnails grid will reside.
        /// </summary>
        [SerializeField]
        private GridLayoutGroup _grid;
        
        /// <summary>
        /// Clip played by RemindUserOfButton; the reminder loop runs until it finishes.
        /// </summary>
        [SerializeField]
        private AssetReferenceT<AudioClip> _quickNavReminderClip;
        
        /// <summary>
        /// Displays the current page if the user clicks on a thumbnail.
        /// </summary>
        [SerializeField]
        private RectTransform _pageViewContainer;
        
        /// <summary>
        /// Its movement type is set by SetThumbnails, and it is disabled whenever the panel or a
        /// page is shown without interactions.
        /// </summary>
        [SerializeField]
        private ScrollRect _scrollView;

        /// <summary>
        /// List of all the pages that are currently loaded in the QN panel.
        /// </summary>
        [SerializeField]
        private List<QuickNavPageThumbnail> _thumbnails;
        
        /// <summary>
        /// True, if this button is part of the quiz.
        /// </summary>
        [SerializeField]
        private bool _isOwnedByQuiz;
        /// <summary>
        /// Initialize copies this into Button.interactable, so the main button starts clickable
        /// only for a quiz-owned instance.
        /// </summary>
        public bool IsOwnedByQuiz => _isOwnedByQuiz;

        /// <summary>
        /// Non-null only while a page opened from the panel is on screen; OnClickQuickNavButton
        /// uses it to choose between opening the panel and closing the page.
        /// </summary>
        private QuickNavPageThumbnail _activeThumbnail;
        private Page _activePage;

        /// <summary>
        /// Example: 11 thumbnails give a clamped scroll view, 12 or more give an elastic one.
        /// </summary>
        private const int _maxThumbnailsBeforeRequiringScrolling = 12;
        /// <summary>
        /// Shared duration for the panel slide, the fades and the page zoom.
        /// </summary>
        private const float _animTime = 0.5f;
        private const float _blackFadeAlpha = 0.5f;

        [Inject]
        private void InjectDependencies(
            AddressableLoader addressableLoader,
            ITemplatesAudioService templatesAudioService)
        {
            _addressableLoader = addressableLoader;
            _audioService = templatesAudioService;
        }

        public override bool ShouldHideOtherFeaturesWhenTapped => true;

        /// <summary>
        /// Always leaves Button.interactable true and shows or hides the button through alpha and
        /// raycast targeting instead; for example, enabled false with animate true fades to 0 over
        /// 0.25 s and stops it receiving taps.
        /// </summary>
        public void ToggleMainButton(bool enabled, bool animate = true)
        {
            float toAlpha = enabled ? 1 : 0;
            float duration = animate ? 0.25f : 0; 
            Button.interactable = true;
            ToggleInteractivity(enabled);
            Button.image.DOFade(toAlpha, duration);
        }

        /// <summary>
        /// Does nothing, so the base fade-in never runs; the main button is made visible only by
        /// ToggleMainButton and RemindUserOfButton.
        /// </summary>
        public override UniTask Show(bool fadeOn = true)
        {
            return UniTask.CompletedTask;
        }
        
        /// <summary>
        /// Does not call the base Initialize, so the base StartTask listener is never added; main
        /// button clicks go only to OnClickQuickNavButton.
        /// </summary>
        public override async UniTask Initialize()
        {
            Button.onClick.AddListener(OnClickQuickNavButton);
            ToggleInteractivity(false);
            Button.image.SetAlpha(0);
            Button.interactable = _isOwnedByQuiz;
            
            _closeButton.onClick.AddListener(OnClickBackToPageButton);
            _closeButton.image.raycastTarget = false;
            _closeButton.image.SetAlpha(0);

            _blackFade.raycastTarget = false;
            _blackFade.SetAlpha(0);

            _pageViewContainer.gameObject.SetActive(false);

            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                // The task returned by OpenPage is discarded here; a thumbnail click always asks
                // for the page to be read automatically.
                thumbnail.Init((pageId, autoReadPage) => OpenPage(pageId, autoReadPage), _addressableLoader);
            }

            _quickNavPanelContainer.gameObject.SetActive(false);
            // Parks the panel below view by its own height, for example y = -800 for an 800-high
            // panel; OpenQuickNavPanel slides it to 0.
            _quickNavPanelContainer.anchoredPosition = new Vector2(0, -_quickNavPanelContainer.sizeDelta.y);
        }

        /// <summary>
        /// Dims the background and shows the main button, then every 500 ms checks the reminder
        /// audio and, while it is still playing, awaits one pop animation of the button; only after
        /// the audio ends is the button made tappable and the dim removed.
        /// </summary>
        public async UniTask RemindUserOfButton()
        {
            _blackFade.DOFade(_blackFadeAlpha, _animTime);
            _blackFade.raycastTarget = true;
            ToggleInteractivity(false);
            Button.image.DOFade(1, _animTime);
            Task reminderTask = _audioService.PlayAudioUntilDone(_quickNavReminderClip);
            while (!reminderTask.IsCompleted)
            {
                await UniTask.Delay(500);
                if (reminderTask.IsCompleted)
                {
                    break;
                }

                await Button.PopOpen(Vector3.one, 1.2f, _animTime).AsyncWaitForCompletion();
            }
            ToggleInteractivity(true);
            _blackFade.DOFade(0, _animTime);
            _blackFade.raycastTarget = false;
        }

        /// <summary>
        /// Must be set before OpenQuickNavPanel or CloseQuickNavPanel, which both invoke the
        /// callback directly.
        /// </summary>
        public void SetBackButtonCallback(Action<bool> toggleBackButton)
        {
            _toggleBackButton = toggleBackButton;
        }

        /// <summary>
        /// Initialize calls Init only on the list held at that time, so thumbnails supplied after
        /// Initialize are not initialized here.
        /// </summary>
        public void SetThumbnails(List<QuickNavPageThumbnail> thumbnails)
        {
            _thumbnails = thumbnails;

            // Reparent the thumbnails to the grid container
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                Transform thumbnailTransform = thumbnail.transform;
                thumbnailTransform.SetParent(_grid.transform);
                // Reparenting keeps world scale by default, which can leave an odd local scale
                // under the grid; resetting it to one avoids that.
                thumbnailTransform.localScale = Vector3.one;
            }

            _scrollView.movementType = _thumbnails.Count < _maxThumbnailsBeforeRequiringScrolling 
                ? ScrollRect.MovementType.Clamped 
                : ScrollRect.MovementType.Elastic;
        }

        /// <summary>
        /// Returns without awaiting either task, so the click handler does not wait for the
        /// animation.
        /// </summary>
        private void OnClickQuickNavButton()
        {
            if (_activeThumbnail == null)
            {
                StartTask();
            }
            else
            {
                ClosePage();
            }
        }

        private async void OnClickBackToPageButton()
        {
            await EndTask();
        }

        /// <summary>
        /// When the user clicks on the QuickNavButton, start the QuickNavPanel animation.
        /// </summary>
        public override async UniTask StartTask()
        {
            // The base call creates a fresh cancellation source and raises OnStarted before the
            // panel animation begins.
            await base.StartTask();
            OnTapToOpen?.Invoke();
            await OpenQuickNavPanel();
        }
        
        public override async UniTask EndTask()
        {
            await base.EndTask();
            await CloseQuickNavPanel();
        }

        /// <summary>
        /// With allowInteractions false the panel is display-only: scrolling is off and reset to
        /// the top, the close button stays invisible, and thumbnails stay disabled.
        /// </summary>
        public async UniTask OpenQuickNavPanel(bool allowInteractions = true)
        {
            _toggleBackButton.Invoke(false);

            _blackFade.DOFade(_blackFadeAlpha, _animTime);
            _blackFade.raycastTarget = true;
            
            _scrollView.enabled = allowInteractions;

            if (!allowInteractions)
            {
                _scrollView.content.anchoredPosition = Vector2.zero;
            }

            ToggleInteractivity(false);
            _closeButton.image.DOFade(allowInteractions ? 1 : 0, _animTime);

            
            _quickNavPanelContainer.gameObject.SetActive(true);
            // Close button and thumbnails are enabled only after the slide completes, so taps
            // during the animation are ignored.
            await _quickNavPanelContainer.DOAnchorPosY(0, _animTime).AsyncWaitForCompletion();
            _closeButton.image.raycastTarget = allowInteractions;
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                thumbnail.ToggleInteractivity(allowInteractions);
            }
        }

        /// <summary>
        /// Disables thumbnails and the close button first, cancels any open page before the slide,
        /// and destroys that page's content only after the panel is hidden; the main button and
        /// back button then follow allowInteractions.
        /// </summary>
        public async UniTask CloseQuickNavPanel(bool allowInteractions = true)
        {
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                thumbnail.ToggleInteractivity(false);
            }
            
            _closeButton.image.DOFade(0, _animTime);
            _closeButton.image.raycastTarget = false;
            
            _blackFade.DOFade(0, _animTime);
            _blackFade.raycastTarget = false;
            
            if (_activePage != null)
            {
                _activePage.Cancel();
            }
            
            await _quickNavPanelContainer.DOAnchorPosY(-_quickNavPanelContainer.sizeDelta.y, _animTime).AsyncWaitForCompletion();
            _quickNavPanelContainer.gameObject.SetActive(false);

            if (_activePage != null)
            {
                Destroy(_activePage.Content.gameObject);
                _activePage = null;
                
                // The icon fade is started without being awaited here, unlike in ClosePage.
                _activeThumbnail.ToggleIcon(true);
                _activeThumbnail = null;
            }

            ToggleInteractivity(allowInteractions);
            _toggleBackButton(allowInteractions);
        }
        
        /// <summary>
        /// Scroll the thumbnails to the given pageId.
        /// QuickNav will temporarily highlight the thumbnail.
        /// </summary>
        public async UniTask HighlightThumbnail(int pageId, float duration = 1)
        {
            // Centers the first thumbnail with a matching id vertically on screen; if none
            // matches, nothing happens.
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                if (thumbnail.PageId != pageId)
                {
                    continue;
                }

                Vector2 viewportPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, thumbnail.transform.position);
                float screenHeightDividedInHalf = Screen.height / 2f;
                // Example: on a 1080-pixel-high screen a thumbnail at y 300 gives a delta of -240,
                // so content at y 100 is moved to 340, clamped between 0 and the content height
                // minus the viewport height.
                float thumbnailYDelta = viewportPosition.y - screenHeightDividedInHalf;

                float scrollHeight = _scrollView.content.sizeDelta.y - _scrollView.GetComponent<RectTransform>().rect.size.y;

                float anchoredY = Mathf.Clamp(_scrollView.content.anchoredPosition.y - thumbnailYDelta, 0, scrollHeight);

                await _scrollView.content.DOAnchorPosY(anchoredY, _animTime).SetEase(Ease.InOutQuad).AsyncWaitForCompletion();
                thumbnail.ToggleHighlight(true);
                // Converts seconds to milliseconds, for example 1 becomes 1000.
                await UniTask.Delay((int)(duration * 1000));
                thumbnail.ToggleHighlight(false);
                
                return;
            }
        }
        
        /// <summary>
        /// Loads the page into the hidden view container, then zooms it out of the matching
        /// thumbnail to full size; interactions stay off unless autoReadPage is true, in which case
        /// the main button becomes tappable and the page runs.
        /// </summary>
        public async UniTask<Page> OpenPage(int pageId, bool autoReadPage)
        {
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                if (thumbnail.PageId != pageId)
                {
                    continue;
                }

                _activeThumbnail = thumbnail;
                break;
            }
            
            _pageViewContainer.gameObject.SetActive(true);
            // Zero scale keeps the container invisible while GetNewPage builds the page into it.
            _pageViewContainer.localScale = Vector3.zero;
            Page page = await GetNewPage.Invoke(pageId, _pageViewContainer, Page.PageType.QuickNav);
            _activePage = page;
            
            ToggleInteractivity(false);
            _closeButton.image.raycastTarget = false;

            _closeButton.image.DOFade(0, _animTime);

            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                thumbnail.ToggleInteractivity(false);
            }

            await _activeThumbnail.ToggleIcon(false);

            // Scale that makes the container as wide as the thumbnail, for example 200 / 1000 =
            // 0.2.
            Vector3 startingScale = Vector3.one * _activeThumbnail.RectTransform.rect.width / _pageViewContainer.rect.width;
            
            _pageViewContainer.gameObject.SetActive(true);
            _pageViewContainer.position = _activeThumbnail.RectTransform.position;
            _pageViewContainer.localScale = startingScale;
            
            _pageViewContainer.DOScale(Vector3.one, _animTime);
            await _pageViewContainer.DOAnchorPos(Vector2.zero, _animTime).AsyncWaitForCompletion();

            if (autoReadPage)
            {
                ToggleInteractivity(true);
                _activePage.Run();
            }
            
            return _activePage;
        }

        /// <summary>
        /// Reverses OpenPage: cancels the page, shrinks the container back onto the thumbnail,
        /// destroys the page content and restores the icon; it needs an open page and thumbnail,
        /// which is why the main button reaches it only when _activeThumbnail is set.
        /// </summary>
        public async UniTask ClosePage(bool allowInteractions = true)
        {
            ToggleInteractivity(false);
            _closeButton.image.DOFade(allowInteractions ? 1 : 0, _animTime);
            _scrollView.enabled = allowInteractions;

            _activePage.Cancel();

            Vector3 finalScale = Vector3.one * _activeThumbnail.RectTransform.rect.width / _pageViewContainer.rect.width;
            _pageViewContainer.DOScale(finalScale, _animTime);
            await _pageViewContainer.DOMove(_activeThumbnail.RectTransform.position, _animTime).AsyncWaitForCompletion();

            _pageViewContainer.gameObject.SetActive(false);
            Destroy(_activePage.Content.gameObject);
            _activePage = null;
            
            await _activeThumbnail.ToggleIcon(true);
            _activeThumbnail = null;
            
            _closeButton.image.raycastTarget = allowInteractions;
            foreach (QuickNavPageThumbnail thumbnail in _thumbnails)
            {
                thumbnail.ToggleInteractivity(allowInteractions);
            }

            ToggleInteractivity(allowInteractions);
        }

        /// <summary>
        /// Clears this class's callbacks and references before the base clears the main button
        /// listeners and the feature events.
        /// </summary>
        public override void Dispose()
        {
            GetNewPage = null;
            OnTapToOpen = null;
            _activePage = null;
            _toggleBackButton = null;
            _activeThumbnail = null;
            
            base.Dispose();
        }
    }
}
