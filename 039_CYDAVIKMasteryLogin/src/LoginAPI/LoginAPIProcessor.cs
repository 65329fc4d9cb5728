/*
 * Sends login, password-check, token-validation and SSO requests through a ServiceClient and turns
 * each successful payload into a user session. Each public method returns a LoginResponse instead
 * of throwing a ServiceClientException: the exception is logged and its message is copied into
 * errorMessage, while other exception types propagate. On a successful login, the payload is
 * mapped to an IUserSession and stored in IUserSessionService. Its token is then written into the
 * "default" request handler so later requests carry it, and a login analytics event is dispatched.
 * Dependencies arrive through Zenject method injection, so the public methods work only after
 * injection has run.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Core.ServiceClient;
using CYDAVIK.Core.ServiceClient.Exceptions;
using CYDAVIK.MasteryAnalyticsService.Application;
using CYDAVIK.MasteryLogin.LoginAPI.Payload;
using CYDAVIK.MasteryUserSession.Classes;
using CYDAVIK.MasteryUserSession.Interfaces;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;
using LoginResponse = CYDAVIK.MasteryLogin.LoginAPI.LoginResponse;

namespace CYDAVIK.MasteryLogin.LoginAPI
{
    public class LoginAPIProcessor
    {
        /// <summary>
        /// Relative endpoint paths passed to ServiceClient.Request; both Login and ValidatePassword
        /// use LoginEndpoint.
        /// </summary>
        private const string LoginEndpoint = "/User/Login/";
        private const string ValidateTokenEndpoint = "/User/ValidateLogin/";
        private const string ValidateHomeschoolTokenEndpoint = "/User/ValidateToken/";
        private const string SSOLoginEndpoint = "/User/SsoLogin/";

        /// <summary>
        /// Credential requests are sent as a body of the form {"credential": {username, password,
        /// username_type, ...}}.
        /// </summary>
        private const string CredentialKey = "credential";
        private const string UsernameTypeEmail = "email";
        private const string UsernameTypeMobile = "mobile";

        private const string ProviderKey = "provider";
        private const string SSOUserCodeKey = "code";

        private const string ProfileIdKey = "profile_id";
        private const string ProfileNameKey = "profile_name";
        private const string HomeschoolTokenKey = "token";

        /// <summary>
        /// Login-type labels sent with the analytics event; SSOLogin sends the provider string in
        /// their place.
        /// </summary>
        private const string LoginTypeCredentialsAnalyticsMessage = "credentials";
        private const string LoginTypeTokenAnalyticsMessage = "token";
        /// <summary>
        /// A default_classroom_id attribute equal to this value selects every classroom instead of
        /// one.
        /// </summary>
        private const string AllClassroomName = "All";
        private const string DefaultClassroomIdKey = "default_classroom_id";

        private ServiceClient _serviceClient;
        private IUserSessionService _userSessionService;
        private IMasteryApplicationAnalyticsService _masteryApplicationAnalyticsService;

        /// <summary>
        /// Zenject calls this after construction; the fields stay null until then.
        /// </summary>
        [Inject]
        private void InjectDependencies(
            ServiceClient serviceClient,
            IUserSessionService userSessionService,
            IMasteryApplicationAnalyticsService masteryApplicationAnalyticsService)
        {
            _serviceClient = serviceClient;
            _userSessionService = userSessionService;
            _masteryApplicationAnalyticsService = masteryApplicationAnalyticsService;
        }

        public async UniTask<LoginResponse> Login(string username, string password)
        {
            // username_type is always "email" here, and country_abbrv is left null.
            var loginCredentials = new LoginCredentials
            {
                username = username,
                password = password,
                username_type = UsernameTypeEmail
            };

            var loginRequest = new Dictionary<string, LoginCredentials>
            {
                { CredentialKey, loginCredentials }
            };

            try
            {
                var loginPayload =
                    await _serviceClient.Request<LoginPayload>(
                        LoginEndpoint, loginRequest);

                // Runs before analytics and PlayerPrefs, and because this is not an SSO login it
                // also persists the token under "user_token".
                SetUserSession(loginPayload);

                _masteryApplicationAnalyticsService.DispatchApplicationLoginEvent(
                    loginPayload.LoginUserInfo.UserID,
                    loginPayload.LoginUserInfo.UserType,
                    true,
                    LoginTypeCredentialsAnalyticsMessage);

                // Remembers the email under "user_email"; Save flushes PlayerPrefs to storage
                // immediately.
                PlayerPrefs.SetString("user_email", username);
                PlayerPrefs.Save();

                return new LoginResponse
                {
                    succeeded = true
                };
            }
            catch (ServiceClientException exception)
            {
                Debug.LogErrorFormat(
                    "Logging exception [{0}] in LoginAPIProcessor:Login",
                    exception.Message);

                return new LoginResponse
                {
                    succeeded = false,
                    errorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// Sends the same request as Login but discards the payload, so no session, handler token,
        /// analytics event or PlayerPrefs value changes; succeeded only reports whether the server
        /// accepted the credentials.
        /// </summary>
        public async UniTask<LoginResponse> ValidatePassword(string username, string password)
        {
            var loginCredentials = new LoginCredentials
            {
                username = username,
                password = password,
                username_type = UsernameTypeEmail
            };

            var loginRequest = new Dictionary<string, LoginCredentials>
            {
                { CredentialKey, loginCredentials }
            };

            try
            {
                await _serviceClient.Request<LoginPayload>(
                    endpoint: LoginEndpoint, payload: loginRequest);

                return new LoginResponse
                {
                    succeeded = true
                };
            }
            catch (ServiceClientException exception)
            {
                Debug.LogErrorFormat(
                    "Logging exception [{0}] in LoginAPIProcessor:Login",
                    exception.Message);

                return new LoginResponse
                {
                    succeeded = false,
                    errorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// The body carries the token, profile id and profile name; on success the profile name
        /// becomes the session's display name and the profile id selects the active profile.
        /// </summary>
        public async UniTask<LoginResponse> ValidateHomeschoolUser(string token, string profileName, string profileId)
        {
            try
            {
                var valueRequest = new Dictionary<string, string>()
                {
                    { HomeschoolTokenKey, token },
                    { ProfileIdKey, profileId },
                    { ProfileNameKey, profileName }
                };
                
                var userValidateResponse = await _serviceClient.Request<LoginPayload>(
                    ValidateHomeschoolTokenEndpoint, payload: valueRequest);

                // Unlike SetUserSession, this path never writes "user_token" to PlayerPrefs.
                SetHomeschoolUserSession(userValidateResponse, profileName, profileId);

                _masteryApplicationAnalyticsService.DispatchApplicationLoginEvent(
                    userValidateResponse.LoginUserInfo.UserID,
                    userValidateResponse.LoginUserInfo.UserType,
                    true,
                    LoginTypeTokenAnalyticsMessage);

                return new LoginResponse
                {
                    succeeded = true
                };
            }
            catch (ServiceClientException exception)
            {
                Debug.LogErrorFormat(
                    "Logging exception [{0}] in LoginAPIProcessor:ValidateHomeschoolToken",
                    exception.Message);

                return new LoginResponse
                {
                    succeeded = false,
                    errorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// The token is placed on the default handler before the request so the empty-bodied call
        /// is sent with it; if the request fails, that token stays on the handler.
        /// </summary>
        public async UniTask<LoginResponse> ValidateToken(string token)
        {
            SetSessionToken(token);

            try
            {
                var userValidateResponse = await _serviceClient.Request<LoginPayload>(ValidateTokenEndpoint, payload: new Dictionary<string, string>());

                SetUserSession(userValidateResponse);

                _masteryApplicationAnalyticsService.DispatchApplicationLoginEvent(
                    userValidateResponse.LoginUserInfo.UserID,
                    userValidateResponse.LoginUserInfo.UserType,
                    true,
                    LoginTypeTokenAnalyticsMessage);

                return new LoginResponse
                {
                    succeeded = true
                };
            }
            catch (ServiceClientException exception)
            {
                Debug.LogErrorFormat(
                    "Logging exception [{0}] in LoginAPIProcessor:ValidateToken",
                    exception.Message);

                return new LoginResponse
                {
                    succeeded = false,
                    errorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// The provider string also serves as the analytics login type, and the session is flagged
        /// as SSO, which keeps the token out of PlayerPrefs.
        /// </summary>
        public async UniTask<LoginResponse> SSOLogin(string provider, string code)
        {
            var ssoLoginCredentials = new Dictionary<string, string>
            {
                { ProviderKey, provider },
                { SSOUserCodeKey, code }
            };

            try
            {
                var loginPayload =
                    await _serviceClient.Request<LoginPayload>(
                        endpoint: SSOLoginEndpoint, payload: ssoLoginCredentials);

                // Here analytics is dispatched before the session is stored, whereas the other
                // login paths store the session first.
                _masteryApplicationAnalyticsService.DispatchApplicationLoginEvent(
                    loginPayload.LoginUserInfo.UserID,
                    loginPayload.LoginUserInfo.UserType,
                    true,
                    provider);

                SetUserSession(loginPayload, true);

                return new LoginResponse
                {
                    succeeded = true
                };
            }
            catch (ServiceClientException exception)
            {
                Debug.LogErrorFormat(
                    "Logging exception [{0}] in LoginAPIProcessor:Login",
                    exception.Message);

                return new LoginResponse
                {
                    succeeded = false,
                    errorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// Maps the payload to a session, stores it, then pushes the payload token to the default
        /// handler; the order means the session service already holds the session when the handler
        /// token changes.
        /// </summary>
        private void SetUserSession(
            LoginPayload loginPayload,
            bool isSSOLogin = false)
        {
            var userSession = MapLoginPayloadToUserInfo(loginPayload, isSSOLogin);

            _userSessionService.SetUserSession(userSession);
            SetSessionToken(loginPayload.Token);
        }
        
        private void SetHomeschoolUserSession(
            LoginPayload loginPayload,
            string profileName,
            string profileId,
            bool isSSOLogin = false)
        {
            IUserSession userSession = MapHomeschoolLoginPayloadToUserInfo(loginPayload, isSSOLogin, profileName, profileId);

            _userSessionService.SetUserSession(userSession);
            SetSessionToken(loginPayload.Token);
        }

        /// <summary>
        /// Chooses how to build the session from user_type: "teacher" gets classrooms and the
        /// "name" attribute, "ssostudent" gets profiles and the fixed name "ssostudent", and any
        /// other type gets profiles and the "name" attribute. A missing "name" attribute throws
        /// KeyNotFoundException, which the callers' catch blocks do not handle.
        /// </summary>
        private IUserSession MapLoginPayloadToUserInfo(LoginPayload loginPayload, bool isSSOLogin)
        {
            // The token is persisted for credential and token logins only, never for SSO.
            if (!isSSOLogin)
            {
                PlayerPrefs.SetString("user_token", loginPayload.Token);
                PlayerPrefs.Save();
            }

            IUserSession userSession;

            // string.Equals is an ordinal, case-sensitive match, so "Teacher" falls through to the
            // last branch.
            if (loginPayload.LoginUserInfo.UserType.Equals("teacher"))
            {
                var classrooms = loginPayload.LoginUserInfo.ClassroomInfo.Select(MapLoginClassroomInfoToClassroomInfo).ToList();
                userSession = new UserSession(loginPayload.LoginUserInfo.UserID,
                    loginPayload.LoginUserInfo.UserType, isSSOLogin, loginPayload.Token, loginPayload.LoginUserInfo.Attributes["name"],
                    classrooms);
                // Classroom selection: an empty remembered id picks the first classroom, "All"
                // selects every classroom, and any other id picks the matching classroom or else
                // the first. For example, with classrooms [c1, c2], "c2" selects c2, while "c9"
                // selects c1.
                if (userSession.Classrooms.Count > 0)
                {
                    var defaultClassroomId = userSession.Classrooms[0].Id;

                    var rememberedId = "";

                    // A missing key or a null value both leave rememberedId as "", which selects
                    // the first classroom.
                    if (loginPayload.LoginUserInfo.Attributes.ContainsKey(DefaultClassroomIdKey))
                        rememberedId = loginPayload.LoginUserInfo.Attributes[DefaultClassroomIdKey] ?? "";

                    if (rememberedId.Length < 1)
                    {
                        userSession.SetClassroom(defaultClassroomId);
                    }
                    else if (rememberedId == AllClassroomName)
                    {
                        userSession.SelectAllClassrooms();
                    }
                    else
                    {
                        var useableId = userSession.Classrooms.Find(classroom => classroom.Id == rememberedId)
                                            ?.Id ?? defaultClassroomId;

                        userSession.SetClassroom(useableId);
                    }
                }

                // Whatever the session exposes as Profiles for a teacher, the first one becomes
                // active.
                if (userSession.Profiles.Count > 0)
                {
                    userSession.SetProfile(userSession.Profiles[0].Id);
                }
            }
            else if (loginPayload.LoginUserInfo.UserType.Equals("ssostudent"))
            {
                var profiles = loginPayload.LoginUserInfo.ProfileInfo.Select(MapLoginProfileInfoToProfileInfo).ToList();
                userSession = new UserSession(loginPayload.LoginUserInfo.UserID,
                    loginPayload.LoginUserInfo.UserType, isSSOLogin, loginPayload.Token, "ssostudent", profiles);
                if (userSession.Profiles.Count > 0)
                {
                    userSession.SetProfile(userSession.Profiles[0].Id);
                }
            }
            else
            {
                var profiles = loginPayload.LoginUserInfo.ProfileInfo.Select(MapLoginProfileInfoToProfileInfo).ToList();
                userSession = new UserSession(loginPayload.LoginUserInfo.UserID,
                    loginPayload.LoginUserInfo.UserType, isSSOLogin, loginPayload.Token, loginPayload.LoginUserInfo.Attributes["name"],
                    profiles);
                if (userSession.Profiles.Count > 0)
                {
                    userSession.SetProfile(userSession.Profiles[0].Id);
                }
            }

            
            return userSession;
        }
        
        /// <summary>
        /// Builds the session from the payload's profiles but takes the display name and the active
        /// profile from the caller. If no profile has profileId, Find yields null and reading Id
        /// throws NullReferenceException, which is not a ServiceClientException.
        /// </summary>
        private IUserSession MapHomeschoolLoginPayloadToUserInfo(LoginPayload loginPayload, bool isSSOLogin,
            string profileName, string profileId)
        {
            var profiles = loginPayload.LoginUserInfo.ProfileInfo.Select(MapLoginProfileInfoToProfileInfo).ToList();
            var userSession = new UserSession(loginPayload.LoginUserInfo.UserID,
                loginPayload.LoginUserInfo.UserType, isSSOLogin, loginPayload.Token, profileName,
                profiles);
            userSession.SetProfile(userSession.Profiles.Find(x => x.Id == profileId).Id);

            return userSession;
        }

        /// <summary>
        /// Copies the profile id, name, avatar and picture password into a Profile without changing
        /// them.
        /// </summary>
        private IProfile MapLoginProfileInfoToProfileInfo(LoginProfileInfo loginProfileInfo)
        {
            return new Profile(loginProfileInfo.ProfileID,
                loginProfileInfo.Attributes.Name,
                loginProfileInfo.Attributes.Avatar,
                loginProfileInfo.Attributes.PicturePassword);
        }

        /// <summary>
        /// Each classroom carries its own profile list, mapped the same way as user-level profiles.
        /// </summary>
        private IClassroom MapLoginClassroomInfoToClassroomInfo(LoginClassroomInfo loginClassroomInfo)
        {
            return new Classroom(loginClassroomInfo.ClassroomId, loginClassroomInfo.ProfileInfo.Select(MapLoginProfileInfoToProfileInfo).ToList(), 
                loginClassroomInfo.Attributes.Name);
        }

        /// <summary>
        /// Reads the "default" handler, sets its token and writes it back. If it is not an
        /// CydavikApiRequestHandler, the token is skipped and null is written back as the handler.
        /// </summary>
        private void SetSessionToken(string token)
        {
            var handler = _serviceClient.GetHandler("default") as CydavikApiRequestHandler;
            handler?.SetContextVariable("token", token);
            _serviceClient.SetHandler("default", handler!);
        }
    }
}
