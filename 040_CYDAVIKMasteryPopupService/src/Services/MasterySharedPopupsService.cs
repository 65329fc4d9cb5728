/*
 * Builds the exit-activity confirmation as a GenericPopupConfigData with fixed texts, a star icon
 * and voice-over keys, and shows it through the injected IMasteryPopupService. The caller's two
 * actions are wired to the buttons and the close button.
 */
using System.Collections.Generic;
using CYDAVIK.MasteryPopupService.Data;
using CYDAVIK.MasteryPopupService.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine.Events;
using Zenject;

namespace CYDAVIK.MasteryPopupService.Services
{
    /// <summary>
    /// Popups that several activities show in the same form, built on the generic popup.
    /// </summary>
    public class MasterySharedPopupsService
    {
        private const string ExitActivityHeader = "Exit The Activity";
        private const string ExitActivityMsg = "Do you want to stop playing?";
        /// <summary>
        /// Addressable keys of the voice-over clips for the popup itself and for each of its two
        /// buttons.
        /// </summary>
        private const string ExitPopupVO = "MasteryHub_narrator_do_you_want_to_sto_s";
        private const string ExitNoButtonVO = "MasteryHub_narrator_no_s";
        private const string ExitYesButtonVO = "MasteryHub_narrator_yes_s";

        /// <summary>
        /// Set by Zenject through InjectDependencies, so DisplayActivityExitPopup needs an injected
        /// instance.
        /// </summary>
        private IMasteryPopupService _masteryPopupService;

        [Inject]
        private void InjectDependencies(IMasteryPopupService masteryPopupService)
        {
            _masteryPopupService = masteryPopupService;
        }

        /// <summary>
        /// Asks whether to leave the activity: Yes runs exitAction; No and the close (X) button run stayAction.
        /// Returns once the popup is shown.
        /// </summary>
        public async UniTask DisplayActivityExitPopup(UnityAction exitAction, UnityAction stayAction)
        {
            // A new config per call, so each popup carries the actions passed to that call.
            var popupConfig = new GenericPopupConfigData
            {
                HeaderText = ExitActivityHeader,
                BodyText = ExitActivityMsg,
                CloseButtonAction = stayAction,
                PopupIconDefaultImage = GenericPopupConfigData.PopupIconImage.STAR,
                PopupVoiceOverAddressableKey = ExitPopupVO,
                PopupButtonDataList = new List<GenericPopupConfigData.PopupButtonData>
                {
                    new GenericPopupConfigData.PopupButtonData
                    {
                        // stayAction serves both the No button and CloseButtonAction, so
                        // dismissing with the close button counts as staying.
                        ButtonAction = stayAction,
                        ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.CORNFLOWERBLUE,
                        ButtonOverrideText = "No",
                        ButtonVoiceOverAddressableKey = ExitNoButtonVO,
                        ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.X
                    },
                    new GenericPopupConfigData.PopupButtonData
                    {
                        ButtonAction = exitAction,
                        ButtonColor = GenericPopupConfigData.PopupButtonData.PopupButtonColor.GREEN,
                        ButtonOverrideText = "Yes",
                        ButtonVoiceOverAddressableKey = ExitYesButtonVO,
                        ButtonIcon = GenericPopupConfigData.PopupButtonData.PopupButtonIcon.CHECKMARK
                    }
                }
            };
            // The handle ShowGenericPopup returns is not kept, so this service cannot later check
            // or close this popup; it awaits only until the popup is shown.
            await _masteryPopupService.ShowGenericPopup(popupConfig);
        }
    }
}
