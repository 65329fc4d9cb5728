/*
 * The close button and the picture buttons, one per selectable picture.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SetPasswordMenu
{
    public class SetPasswordMenuView : MonoBehaviour
    {
        public Button CloseButton;
        public Button[] Buttons;
    }
}
