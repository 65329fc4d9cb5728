/*
 * Drives a scroll-snap carousel of Cards, with one empty slot per card under _cardContainer, and
 * loads a card's content only while it is current or being turned to. TurnTo cancels the current
 * card, loads the target and starts the scroll. OnTurnEnded runs when the carousel's selection
 * change ends; it unloads the old card and starts the new one. _turningToIndex links these two
 * halves and blocks further turns in between.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesBookPlayer.Widgets.Navigation.Carousel
{
    /// <summary>
    /// Turns the cards on a horizontal or vertical carousel: each card gets a slot under the
    /// carousel's content, is loaded when turned to and unloaded when left. A swipe turns only while
    /// navigation is on (it comes on as each card starts, unless disabled for good), forward only
    /// once the card has finished; a forward swipe on the finished last card completes the carousel.
    /// </summary>
    public class CarouselNavigationController : MonoBehaviour
    {
        public event Action<bool> OnSwipeNavigationAttempted;
        public event Action<Card, Card, bool> OnStartTurnCard;
        public event Action<Card, Card, bool> OnEndTurnCard;
        public event Action<Card> OnCompleteCard;
        public event Action OnComplete;

        [SerializeField]
        private UnityEngine.UI.Extensions.CarouselScrollSnap _carousel;
        [SerializeField]
        private RectTransform _cardContainer;

        private DiContainer _container;
        private List<Card> _cards = new List<Card>();
        private readonly List<Transform> _slots = new List<Transform>();
        private int _currentIndex;
        /// <summary>
        /// Target of the turn in progress, or -1 when there is none; TurnTo sets it and OnTurnEnded
        /// clears it.
        /// </summary>
        private int _turningToIndex = -1;
        private bool _navigationEnabled;
        /// <summary>
        /// Once set by DisableNavigation(false) it is never cleared, so EnableNavigation can no
        /// longer turn navigation on.
        /// </summary>
        private bool _navigationLocked;
        /// <summary>
        /// Makes OnComplete fire at most once.
        /// </summary>
        private bool _isComplete;

        public Card CurrentCard => _currentIndex < _cards.Count ? _cards[_currentIndex] : null;

        [Inject]
        private void InjectDependencies(DiContainer container)
        {
            _container = container;
        }

        public void Init(bool navigationEnabled)
        {
            _navigationEnabled = navigationEnabled;
            // Any carousel that is not the vertical type is cast to the horizontal one to
            // subscribe to its swipe event.
            if (_carousel is CarouselScrollSnapVertical vertical)
            {
                vertical.SwipeNavigationAttempted += OnSwipe;
            }
            else
            {
                ((CarouselScrollSnapHorizontal)_carousel).SwipeNavigationAttempted += OnSwipe;
            }
            _carousel.OnSelectionChangeEndEvent.AddListener(OnTurnEnded);
        }

        /// <summary>
        /// Makes a slot for each card and loads the first one.
        /// </summary>
        public async UniTask Initialize(List<Card> cards, bool startFirstCard)
        {
            _cards = cards;
            foreach (var card in cards)
            {
                var slot = new GameObject($"Card_{card.Data.Id}", typeof(RectTransform)).transform;
                slot.SetParent(_cardContainer, false);
                _slots.Add(slot);
            }

            // Runs after the slots are added so the carousel lays out one page per card.
            _carousel.UpdateLayout();
            await CurrentCard.Load(_container, _slots[_currentIndex]);

            if (startFirstCard)
            {
                StartCurrentCard();
            }
        }

        public void StartCurrentCard()
        {
            EnableNavigation();
            CurrentCard.OnComplete = card => OnCompleteCard?.Invoke(card);
            // Not awaited, so the card runs on its own while navigation stays live.
            CurrentCard.Run().Forget();
        }

        public void GoToNextScreen()
        {
            TurnTo(_currentIndex + 1);
        }

        public void GoToPreviousScreen()
        {
            TurnTo(_currentIndex - 1);
        }

        public void EnableNavigation()
        {
            _navigationEnabled = !_navigationLocked;
        }

        /// <summary>
        /// With isTemporary false, navigation stays off for good (EnableNavigation no longer turns
        /// it back on).
        /// </summary>
        public void DisableNavigation(bool isTemporary = true)
        {
            _navigationEnabled = false;
            _navigationLocked |= !isTemporary;
        }

        private void OnSwipe(bool isForward)
        {
            OnSwipeNavigationAttempted?.Invoke(isForward);
            // The attempt event fires even when the swipe is then ignored, as it is while
            // navigation is off or a turn is in progress.
            if (!_navigationEnabled || _turningToIndex >= 0)
            {
                return;
            }

            var data = CurrentCard.Data;
            // Going forward needs the card to be finished; going back does not. For example, on an
            // unfinished page 2 a forward swipe does nothing, but a backward swipe turns to page
            // 1.
            if (isForward && data.HasFinishedAll)
            {
                if (!data.IsLastPage)
                {
                    GoToNextScreen();
                }
                else if (!_isComplete)
                {
                    _isComplete = true;
                    OnComplete?.Invoke();
                }
            }
            else if (!isForward && !data.IsFirstPage)
            {
                GoToPreviousScreen();
            }
        }

        private async void TurnTo(int index)
        {
            // Out-of-range targets are dropped: GoToNextScreen on the last of 3 cards asks for
            // index 3 and returns.
            if (_turningToIndex >= 0 || index < 0 || index >= _cards.Count)
            {
                return;
            }

            _turningToIndex = index;
            var from = CurrentCard;
            var to = _cards[index];
            from.Cancel();
            // The target is loaded before the scroll starts, so its content is already in its slot
            // while it slides in.
            await to.Load(_container, _slots[index]);
            OnStartTurnCard?.Invoke(from, to, index > _currentIndex);

            if (index > _currentIndex)
            {
                _carousel.NextScreen();
            }
            else
            {
                _carousel.PreviousScreen();
            }
        }

        private void OnTurnEnded(int page)
        {
            // Ignores selection changes that do not end the turn TurnTo started.
            if (_turningToIndex < 0 || page != _turningToIndex)
            {
                return;
            }

            var from = CurrentCard;
            // Read before _currentIndex moves; a turn from 1 to 2 gives true.
            var isForward = page > _currentIndex;
            _currentIndex = page;
            _turningToIndex = -1;
            // The previous card is unloaded only after the scroll ends, so it stays visible while
            // it slides out.
            from.Unload();

            OnEndTurnCard?.Invoke(from, CurrentCard, isForward);
            StartCurrentCard();
        }
    }
}
