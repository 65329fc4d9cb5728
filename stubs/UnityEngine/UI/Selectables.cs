// Stand-in for Unity's uGUI controls: Selectable, Button, Toggle, Slider, ScrollRect (state and events; clicks come through EventSystems).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite selectedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;
        [SerializeField] private SpriteState _spriteState;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Graphic targetGraphic
        {
            get { return _targetGraphic; }
            set { _targetGraphic = value; }
        }

        /// <summary>
        /// This stub falls back to the object's own Graphic and stores it as the target; Unity's
        /// image only casts the target graphic already set.
        /// </summary>
        public Image image
        {
            get { return (_targetGraphic != null ? _targetGraphic : _targetGraphic = GetComponent<Graphic>()) as Image; }
            set { _targetGraphic = value; }
        }

        public SpriteState spriteState
        {
            get { return _spriteState; }
            set { _spriteState = value; }
        }

        // Interactable itself and no CanvasGroup up the parents turns interaction off.
        public virtual bool IsInteractable()
        {
            if (!_interactable)
                return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.interactable)
                        return false;
                    if (group.ignoreParentGroups)
                        break;
                }
            }
            return true;
        }

        /// <summary>
        /// These are empty in this stub; in Unity a left press selects the object, and these
        /// handlers drive its colour or sprite transition.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                _onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;
        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public virtual float value
        {
            get { return _wholeNumbers ? Mathf.Round(_value) : _value; }
            set
            {
                var clamped = Mathf.Clamp(value, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
                if (_wholeNumbers)
                    clamped = Mathf.Round(clamped);
                if (_value == clamped)
                    return;
                _value = clamped;
                _onValueChanged.Invoke(clamped);
            }
        }
    }

    public class ScrollRect : UIBehaviour
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped,
        }

        [SerializeField] private RectTransform _content;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public float scrollSensitivity { get; set; } = 1f;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        /// <summary>
        /// Velocity is only stored here; unlike Unity's ScrollRect, nothing applies inertia or
        /// elastic pull over time.
        /// </summary>
        public Vector2 velocity { get; set; }

        // 0 = left / bottom, 1 = right / top; the content follows the position across the part it overflows the view.
        public float horizontalNormalizedPosition
        {
            get { return NormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return NormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private float Hidden(int axis)
        {
            return _content == null ? 0f : _content.rect.size[axis] - ((RectTransform)transform).rect.size[axis];
        }

        /// <summary>
        /// This stub clamps the result to 0..1 and reads anchoredPosition as zero at the left or
        /// top edge; Unity derives the position from the content and view bounds and can go outside
        /// 0..1 while elastic content is pulled past an edge.
        /// </summary>
        private float NormalizedPosition(int axis)
        {
            var hidden = Hidden(axis);
            if (hidden <= 0f)
                return 0f;
            var offset = _content.anchoredPosition[axis];
            return axis == 0 ? Mathf.Clamp01(-offset / hidden) : Mathf.Clamp01(1f - offset / hidden);
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            var hidden = Hidden(axis);
            if (_content == null || hidden <= 0f)
                return;
            var position = _content.anchoredPosition;
            position[axis] = axis == 0 ? -value * hidden : (1f - value) * hidden;
            _content.anchoredPosition = position;
        }
    }
}
