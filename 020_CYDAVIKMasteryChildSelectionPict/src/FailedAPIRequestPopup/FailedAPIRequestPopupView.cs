/*
 * Exposes the confirm button that the popup controller listens to.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.FailedAPIRequestPopup
{
    public class FailedAPIRequestPopupView : MonoBehaviour
    {
        public Button ConfirmButton;
    }
}
