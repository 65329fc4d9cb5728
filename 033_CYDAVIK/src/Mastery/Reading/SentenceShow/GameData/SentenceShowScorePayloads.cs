using System.Collections.Generic;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SentenceShow.GameData
{
    /// <summary>
    /// One solved round sent with the end of the activity: every answer submitted in it, the
    /// right one last.
    /// </summary>
    internal class SentenceShowEndActivityDataPayload
    {
        [JsonProperty("attempts")]
        public List<SentenceShowAttemptDataPayload> Attempts { get; set; }
    }

    /// <summary>
    /// One submitted answer: the words on the bench in slot order.
    /// </summary>
    internal class SentenceShowAttemptDataPayload
    {
        [JsonProperty("selected_answer")]
        public string[] SelectedAnswer { get; set; }
    }
}
