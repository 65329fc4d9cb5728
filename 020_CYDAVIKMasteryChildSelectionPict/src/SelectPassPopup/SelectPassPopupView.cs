/*
 * Holds the popup's widgets and the gate state: the fail count, the 1-based chosen number, and the
 * 1-based picture number shown on each button. All of this state is set by the popup controller.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.Mastery.ChildSelection.PicturePassword.SelectPassPopup
{
    public class SelectPassPopupView : MonoBehaviour
    {
        [SerializeField] protected internal int _failCount;
        [SerializeField] protected internal int _selectedPasswordIndex;
        [SerializeField] protected internal int[] _passwordIndexesToDisplay;

        public TextMeshProUGUI InfoLabel;
        public GameObject StudentDock;
        public Button[] Buttons;
        public GameObject SelectionImage;
        public Button LoginButton;
        public Button CloseButton;
    }
}
