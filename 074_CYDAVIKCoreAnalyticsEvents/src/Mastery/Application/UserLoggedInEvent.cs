/*
 * Logged-in event with a user id and a source, sent as type user.login rather than
 * MemberLoginEvent's member.login.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Application
{
    public struct UserLoggedInEvent : IEvent<UserLoggedInEvent>
    {
        [JsonProperty("user_id")]
        public string Id;

        [JsonProperty("source")]
        public string Source;

        public string EventType => "user.login";
    }
}
