/*
 * Shows and hides the wrap-up screen and turns its two button clicks into Retry and Continue
 * events. Init leaves the screen hidden with its buttons enabled, and Begin shows it.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.TemplatesWrapUpScreen
{
    [DisallowMultipleComponent]
    public class WrapUpScreenController : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup _buttonGroup;

        public async Task Init()
        {
            _buttonGroup.interactable = true;
            gameObject.SetActive(false);
        }

        public void Begin()
        {
            gameObject.SetActive(true);
        }
        
        public void Deinit()
        {
            gameObject.SetActive(false);
        }

        public void OnRetryButtonClick()
        {
            // Disabling the button group first stops a second click from raising either event
            // again until Init runs.
            _buttonGroup.interactable = false;
            Retry?.Invoke(this, EventArgs.Empty);
        }
        
        public void OnContinueButtonClick()
        {
            _buttonGroup.interactable = false;
            Continue?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Empty default handlers mean the events are never null, even when nothing has subscribed.
        /// </summary>
        public event EventHandler Retry = (ac, ad) => { };
        public event EventHandler Continue = (ac, ad) => { };
    }
}
