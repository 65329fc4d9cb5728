using System.Collections.Generic;
using UnityEngine.Events;

namespace CYDAVIK.MasteryPopupService.Data
{
    /// <summary>
    /// Configuration of the generic popup: an icon, an optional voice-over read when it opens, and one button per
    /// entry of PopupButtonDataList; pressing a button closes the popup and runs its ButtonAction.
    /// </summary>
    public class GenericPopupConfigData : AbstractPopupConfigData
    {
        public PopupIconImage PopupIconDefaultImage;
        public string PopupVoiceOverAddressableKey;
        public List<PopupButtonData> PopupButtonDataList = new List<PopupButtonData>();

        public enum PopupIconImage
        {
            STAR,
            WARNING,
            ERROR
        }

        public class PopupButtonData
        {
            public UnityAction ButtonAction;
            public PopupButtonColor ButtonColor;
            public string ButtonOverrideText;
            public string ButtonVoiceOverAddressableKey;
            public PopupButtonIcon ButtonIcon;

            public enum PopupButtonColor
            {
                BLUE,
                CORNFLOWERBLUE,
                GREEN
            }

            public enum PopupButtonIcon
            {
                X,
                CHECKMARK,
                RETURN
            }
        }
    }
}
