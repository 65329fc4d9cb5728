/*
 * Implements ILoginService by passing each credential or token check straight to the injected
 * LoginAPIProcessor and returning its UniTask unchanged. It also holds one login-success callback
 * and one logout-success callback. Zenject must call InjectDependencies before any of the login or
 * verify methods are used. Each On... method replaces the previously stored callback instead of
 * adding to it, and each Trigger... method does nothing while no callback is set.
 */
using CYDAVIK.MasteryLogin.LoginAPI;
using Cysharp.Threading.Tasks;
using System;
using Zenject;

namespace CYDAVIK.MasteryLogin.Service
{
    internal class LoginService : ILoginService
    {
        private Action _onLoginSuccess;
        private Action _onLogoutSuccess;

        private LoginAPIProcessor _loginAPIProcessor;

        [Inject] 
        private void InjectDependencies(LoginAPIProcessor processor)
        {
            _loginAPIProcessor = processor;
        }

        public UniTask<LoginResponse> LoginWithCredentials(string username, string password)
        {
            return _loginAPIProcessor.Login(username, password);
        }

        public UniTask<LoginResponse> VerifyLoginWithCredentials(string username, string password)
        {
            return _loginAPIProcessor.ValidatePassword(username, password);
        }

        public UniTask<LoginResponse> VerifyToken(string token)
        {
            return _loginAPIProcessor.ValidateToken(token);
        }

        public UniTask<LoginResponse> VerifyHomeschoolToken(string token, string profileName, string profileId)
        {
            return _loginAPIProcessor.ValidateHomeschoolUser(token, profileName, profileId);
        }

        public void OnLoginSuccess(Action onLoginSuccess)
        {
            // Passing null clears the callback, after which TriggerLoginSuccess does nothing.
            _onLoginSuccess = onLoginSuccess;
        }

        public void TriggerLoginSuccess()
        {
            _onLoginSuccess?.Invoke();
        }

        public void OnLogoutSuccess(Action onLogOutSuccess)
        {
            _onLogoutSuccess = onLogOutSuccess;
        }

        public void TriggerLogoutSuccess()
        {
            _onLogoutSuccess?.Invoke();
        }
    }
}
