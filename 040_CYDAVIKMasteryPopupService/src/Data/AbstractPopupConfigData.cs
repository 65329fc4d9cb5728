using UnityEngine.Events;

namespace CYDAVIK.MasteryPopupService.Data
{
    /// <summary>
    /// Base of every popup's configuration: the texts shown and the action run when the popup's close (X) button
    /// is pressed.
    /// </summary>
    public abstract class AbstractPopupConfigData
    {
        public string HeaderText;
        public string BodyText;
        public UnityAction CloseButtonAction;
    }
}
