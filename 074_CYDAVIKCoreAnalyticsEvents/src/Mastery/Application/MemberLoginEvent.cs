/*
 * Member login event holding the member id, the login and credential types, and a success flag.
 * The flag lets the same event record failed attempts.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Application
{
    public struct MemberLoginEvent : IEvent<MemberLoginEvent>
    {
        [JsonProperty("member_id")] public string Id;
        [JsonProperty("login_type")] public string LoginType;
        [JsonProperty("credential_type")] public string CredentialType;
        [JsonProperty("success")] public bool LoginSuccess;
        public string EventType => "member.login";
    }
}
