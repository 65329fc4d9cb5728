/*
 * Holds the 1-based picture number and its sprite, both set by the menu, plus the displayed image,
 * the avatar slot and the yes and no buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SetPasswordConfirmation
{
    public class SetPasswordConfirmationView : MonoBehaviour
    {
        public int ConfirmationPasswordID;
        public Sprite ConfirmationImage;
        public Image PicturePassImage;
        public GameObject StudentDock;
        

        public Button YesButton;
        public Button NoButton;
    }
}
