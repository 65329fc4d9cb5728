/*
 * A popup whose confirm button destroys the popup's own GameObject; the listener is added in Start
 * and removed in OnDestroy, so _view must be assigned in the inspector.
 */
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.MasteryUI.API.Avatar;
using CYDAVIK.MasteryUI.Avatar;
using CYDAVIK.MasteryUserSession.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.FailedAPIRequestPopup
{
    public class FailedAPIRequestPopupController : MonoBehaviour
    {
        [SerializeField]
        private FailedAPIRequestPopupView _view;
        private void Start()
        {
            _view.ConfirmButton.onClick.AddListener(OnConfirm);
        }
        
        private void OnDestroy()
        {
            _view.ConfirmButton.onClick.RemoveListener(OnConfirm);
        }

        private void OnConfirm()
        {
            // Destroying the GameObject also runs OnDestroy, which unhooks the listener.
            Destroy(gameObject);
        }
    }
}
