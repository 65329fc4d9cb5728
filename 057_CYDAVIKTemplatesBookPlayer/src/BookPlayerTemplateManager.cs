using System;
using System.Threading.Tasks;
using CYDAVIK.ActivityFramework;
using CYDAVIK.TemplatesBookPlayer.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The book's start: reads the activity's BookSettings from the state container, hands them to
    /// the gameplay controller and ends the activity when the book ends; a failure while starting
    /// cancels the activity. The back button, when there is one, cancels the activity.
    /// </summary>
    public class BookPlayerTemplateManager : ActivityState
    {
        [SerializeField]
        private BookPlayerGameplayController _gameplayController;
        [SerializeField]
        private Button _backButton;

        private async void Start()
        {
            await Initialize();
        }

        public override async Task Initialize()
        {
            try
            {
                var bookSettings = JsonConvert.DeserializeObject<BookSettings>(Container.Configuration.Data);
                _backButton?.onClick.AddListener(CancelState);
                await _gameplayController.Init(bookSettings, ToggleBackButton, EndState);
                await LoadingScreenActions.DismissLoadingScreen(false);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                CancelState();
            }
        }

        private void ToggleBackButton(bool isVisible)
        {
            if (_backButton != null)
            {
                _backButton.gameObject.SetActive(isVisible);
            }
        }
    }
}
