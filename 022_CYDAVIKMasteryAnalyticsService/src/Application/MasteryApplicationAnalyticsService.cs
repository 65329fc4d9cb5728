/*
 * Sends application-level analytics: it starts and stops the analytics session and logs login,
 * picture-gate authentication, logged-in, area transition and element interaction events. At
 * injection it subscribes to session and profile change notifications, and each notification
 * copies the current session id and selected profile id into the analytics client. The dispatch
 * methods copy their arguments straight into a new event and log it through the shared client,
 * without replacing nulls.
 */
using CYDAVIK.Core.Analytics.Client;
using CYDAVIK.Core.Analytics.Events.Mastery.Application;
using CYDAVIK.Core.Analytics.Events.Mastery.Global;
using CYDAVIK.MasteryUserSession.Events;
using CYDAVIK.MasteryUserSession.Interfaces;
using Zenject;
using AnalyticsClient = CYDAVIK.Core.Analytics.Client.AnalyticsClient;

namespace CYDAVIK.MasteryAnalyticsService.Application
{
    internal class MasteryApplicationAnalyticsService : IMasteryApplicationAnalyticsService
    {
        private AnalyticsClient _analyticsClient;
        private IUserSessionService _userSessionService;

        [Inject]
        protected void InjectDependencies(AnalyticsClient analyticsClient, IUserSessionService userSessionService,
            UserSessionChangeEvent userSessionChangeEvent, UserProfileChangeEvent userProfileChangeEvent)
        {
            _analyticsClient = analyticsClient;
            _userSessionService = userSessionService;

            // Both notifications run the same handler, so a profile switch within one session also
            // updates the user info passed to the client.
            userSessionChangeEvent.Register(OnUserChange);
            userProfileChangeEvent.Register(OnUserChange);
        }

        public void StartSession()
        {
            _analyticsClient.Start();
        }

        public void SetUserInfo(string memberId, string userId = "")
        {
        }

        /// <summary>
        /// Throws when there is no user session. Otherwise, a session with no selected profile
        /// gives SetUserInfo(sessionId, "").
        /// </summary>
        private void OnUserChange()
        {
            var userSession = _userSessionService.GetUserSession();
            var profileId = "";
            
            if (_userSessionService.GetUserSession() == null)
            {
                throw new System.Exception("User Session Service doesn't have a user session, did you login?");
            }

            if (userSession.SelectedProfile != null)
            {
                profileId = userSession.SelectedProfile.Id;   
            }
            _analyticsClient.SetUserInfo(userSession.Id, profileId);
        }
        
        public void StopSession()
        {
            _analyticsClient.Stop();
        }

        /// <summary>
        /// Fields are copied without null checks, unlike in the activity service, so a null
        /// argument reaches the event as null.
        /// </summary>
        public void DispatchApplicationLoginEvent(string memberID, string loginType, bool success, string credentialType)
        {
            MemberLoginEvent e = new MemberLoginEvent();
            e.Id = memberID;
            e.LoginType = loginType;
            e.LoginSuccess = success;
            e.CredentialType = credentialType;
            
            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// The picture index is sent as the event's Index, and the outcome as LoginSuccess, the
        /// same flag name that the member login event uses.
        /// </summary>
        public void DispatchApplicationStudentPPGateEvent(string studentId, int pictureIndex, bool success)
        {
            UserAuthenticateEvent e = new UserAuthenticateEvent();
            e.Id = studentId;
            e.Index = pictureIndex;
            e.LoginSuccess = success;
            
            _analyticsClient.LogEvent(e);
        }

        public void DispatchUserLoggedInEvent(string studentId, string source)
        {
            UserLoggedInEvent e = new UserLoggedInEvent();
            e.Id = studentId;
            e.Source = source;
            
            _analyticsClient.LogEvent(e);
        }

        /// <summary>
        /// The source fields default to null, so a transition logged without a source sends null
        /// for both.
        /// </summary>
        public void DispatchAreaTransitionEvent(string destinationId, string destinationName, string referrer,
            string sourceId = null, string sourceName = null)
        {
            AreaTransitionEvent e = new AreaTransitionEvent
            {
                DestinationId = destinationId,
                DestinationName = destinationName,
                Referrer = referrer,
                SourceId = sourceId,
                SourceName = sourceName
            };
            
            _analyticsClient.LogEvent(e);
        }

        public void DispatchElementInteractEvent(string elementId, string interactType, string destinationId = null, string destinationName = null)
        {
            ELementInteractEvent e = new ELementInteractEvent
            {
                ElementId = elementId,
                InteractType = interactType,
                DestinationId = destinationId,
                DestinationName = destinationName
            };

            _analyticsClient.LogEvent(e);
        }
    }
}
