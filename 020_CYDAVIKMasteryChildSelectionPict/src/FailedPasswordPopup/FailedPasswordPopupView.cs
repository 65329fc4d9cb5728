/*
 * Slot for the student's avatar button, plus the popup's confirm button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.FailedPasswordPopup
{
    public class FailedPasswordPopupView : MonoBehaviour
    {
        public GameObject StudentProfile;
        public Button ConfirmButton;
    }
}
