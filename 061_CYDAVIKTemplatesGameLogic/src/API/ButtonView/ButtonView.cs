using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesGameLogic.API.ButtonView
{
    /// <summary>
    /// A button of the template screens (submit, replay): raises OnSubmit when clicked while
    /// enabled. Toggle enables or disables it; ToggleVisibility shows or hides it (a shown button is
    /// enabled again); Bounce punches its scale to draw the eye.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonView : MonoBehaviour
    {
        private Button _button;

        public event EventHandler<ButtonEventArgs> OnSubmit;

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Listens to the button's clicks; calling it again keeps one listener.
        /// </summary>
        public void Init()
        {
            if (_button != null) { return; }
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClick);
        }

        public void Toggle(bool active)
        {
            enabled = active;
            if (_button != null) { _button.interactable = active; }
        }

        public void ToggleVisibility(bool visible)
        {
            gameObject.SetActive(visible);
            Toggle(visible);
        }

        public void Bounce()
        {
            transform.DOKill(true);
            transform.DOPunchScale(Vector3.one * 0.2f, 0.4f, 4);
        }

        private void OnClick()
        {
            if (isActiveAndEnabled)
            {
                OnSubmit?.Invoke(this, ButtonEventArgs.Empty);
            }
        }
    }
}
