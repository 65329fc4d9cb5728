using CYDAVIK.MasteryPopupService.Data;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CYDAVIK.MasteryPopupService.Popups
{
    /// <summary>
    /// One button of the generic popup: its colour, icon and (override) label come from a PopupButtonData.
    /// </summary>
    internal class GenericPopupButton : MonoBehaviour
    {
        // Indexed by PopupButtonData.PopupButtonColor.
        private static readonly Color[] ButtonColors =
        {
            new Color(0.16f, 0.42f, 0.86f),
            new Color(0.39f, 0.58f, 0.93f),
            new Color(0.3f, 0.72f, 0.29f)
        };

        [SerializeField] private Button _button;
        [SerializeField] private Image _background;
        [SerializeField] private TMP_Text _label;
        // One per PopupButtonData.PopupButtonIcon, in the enum's order.
        [SerializeField] private GameObject[] _icons;

        internal void Setup(GenericPopupConfigData.PopupButtonData buttonData, UnityAction onPressed)
        {
            _background.color = ButtonColors[(int)buttonData.ButtonColor];
            for (int i = 0; i < _icons.Length; i++)
            {
                _icons[i].SetActive(i == (int)buttonData.ButtonIcon);
            }
            // Without override text the label keeps the prefab's text.
            if (!string.IsNullOrEmpty(buttonData.ButtonOverrideText))
            {
                _label.text = buttonData.ButtonOverrideText;
            }
            _button.onClick.AddListener(onPressed);
        }
    }
}
