/*
 * Drives the username and password form. Button listeners are added in OnEnable and removed in
 * OnDisable, and Start dismisses the loading screen. A login click disables the inputs and calls
 * LoginAPIProcessor.Login directly. It then either hides the panel and fires ILoginService's
 * success callback, or shows an error and re-enables the form. Zenject supplies the processor, the
 * login service and the loading-screen actions.
 */
using CYDAVIK.ApplicationStateLoader.Loading;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.MasteryLogin.LoginAPI;
using CYDAVIK.MasteryLogin.Service;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.MasteryLogin.UI
{
    internal class LoginUIController : MonoBehaviour
    {
        [SerializeField]
        private TMP_InputField _usernameInput;
        [SerializeField]
        private TMP_InputField _passwordInput;
        [SerializeField]
        private Button _loginButton;
        [SerializeField]
        private Button _forgotPasswordButton;
        [SerializeField]
        private TMP_Text _loginErrorText;
        [SerializeField]
        private GameObject _loginPanel;

        private LoginAPIProcessor _processor;
        private ILoginService _loginService;
        private LoadingScreenActions _loadingScreenActions;
        
        private const string _incorrectEmailOrPasswordText = "Incorrect email or password";
        private const string _forgotPasswordURL = "https://educate.example/password/request";

        [Inject]
        private void InjectDependencies(LoginAPIProcessor processor, ILoginService loginService, ServiceClient serviceClient, LoadingScreenActions loadingScreenActions)
        {
            _processor = processor;
            _loginService = loginService;
            _loadingScreenActions = loadingScreenActions;
        }

        /// <summary>
        /// Pairing this with OnDisable keeps a re-enabled object from adding the same listener
        /// twice, which would start one login per registration.
        /// </summary>
        private void OnEnable()
        {
            _loginButton.onClick.AddListener(OnLoginButtonClicked);
            _forgotPasswordButton.onClick.AddListener(OnForgotPasswordButtonClicked);
        }

        private void OnDisable()
        {
            _loginButton.onClick.RemoveListener(OnLoginButtonClicked);
            _forgotPasswordButton.onClick.RemoveListener(OnForgotPasswordButtonClicked);
        }

        private void Start()
        {
            _loadingScreenActions.DismissLoadingScreen(false);
        }

        /// <summary>
        /// Controls are disabled before the request so that further clicks cannot start a second
        /// login while one is pending. On success they stay disabled because the panel is hidden.
        /// </summary>
        private async void OnLoginButtonClicked()
        {
            CleanErrorState();
            ToggleFormControls(false);
            var response = await _processor.Login(_usernameInput.text, _passwordInput.text);
            if (response.succeeded)
            {
                _loginPanel.SetActive(false);
                _loginService.TriggerLoginSuccess();
                return;
            }

            SetupErrorState(response.errorMessage);
            ToggleFormControls(true);
        }

        private void OnForgotPasswordButtonClicked()
        {
            Application.OpenURL(_forgotPasswordURL);
        }

        private void CleanErrorState()
        {
            _loginErrorText.text = "";
        }

        /// <summary>
        /// Every failure shows the same fixed text; the message passed in is not displayed.
        /// </summary>
        private void SetupErrorState(string message)
        {
            _loginErrorText.text = _incorrectEmailOrPasswordText;
        }

        private void ToggleFormControls(bool isEnabled)
        {
            // Sets the enabled flags of these components only; the forgot-password button stays
            // usable throughout.
            _usernameInput.enabled = isEnabled;
            _passwordInput.enabled = isEnabled;
            _loginButton.enabled = isEnabled;
        }
    }
}
