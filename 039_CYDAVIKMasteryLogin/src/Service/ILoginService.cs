/*
 * Contract for logging in: register and raise login and logout success callbacks, and run async
 * checks of credentials or tokens that report a LoginResponse.
 */
using System;
using CYDAVIK.MasteryLogin.LoginAPI;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.MasteryLogin.Service
{
    public interface ILoginService
    {
        void OnLoginSuccess(Action onLoginSuccess);
        void TriggerLoginSuccess();
        void OnLogoutSuccess(Action onLogoutSuccess);
        void TriggerLogoutSuccess();
        UniTask<LoginResponse> LoginWithCredentials(string username, string password);
        UniTask<LoginResponse> VerifyLoginWithCredentials(string username, string password);
        UniTask<LoginResponse> VerifyToken(string token);
        UniTask<LoginResponse> VerifyHomeschoolToken(string token, string profileName, string profileId);
    }
}
