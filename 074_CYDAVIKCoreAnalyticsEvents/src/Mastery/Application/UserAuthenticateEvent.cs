/*
 * Authentication event with a user id and a success flag. Its int Index is serialized under the
 * key password_selected.
 */
using CYDAVIK.Core.Analytics.Client.Event;
using Newtonsoft.Json;

namespace CYDAVIK.Core.Analytics.Events.Mastery.Application
{
    public struct UserAuthenticateEvent : IEvent<UserAuthenticateEvent>
    {
        [JsonProperty("user_id")]
        public string Id;

        [JsonProperty("password_selected")]
        public int Index;

        [JsonProperty("success")]
        public bool LoginSuccess;

        public string EventType => "user.authenticate";
    }
}
