using System.Text;
using Newtonsoft.Json;

namespace CYDAVIK.TemplatesBookPlayer
{
    /// <summary>
    /// The <see cref="TextHighlightWebFormLinkerData"/> class holds data about the Text Highlight Features, including key, the text box ID, and text to highlight.
    /// </summary>
    public class TextHighlightWebFormLinkerData : WebFormLinkerData
    {
        private string _textToHighlight;

        /// <summary>
        /// The <see cref="TextBoxId"/> property represents the ID for the text box
        /// </summary>
        [JsonProperty("TextBoxId")]
        public int TextBoxId { get; private set; }

        /// <summary>
        /// The <see cref="TextToHighlight"/> property represents the text to highlight, in which the key within the text is highlighted for the players.
        /// </summary>
        [JsonProperty("TextToHighlight")]
        public string TextToHighlight
        {
            get => _textToHighlight;
            set
            {
                // A <br> tag becomes a newline first. Every other tag is then stripped together
                // with its contents between '<' and '>'. Example: "a<b>c</b><br>d" becomes
                // "ac\nd".
                var withoutBreaks = value.Replace("<br>", "\n");
                var builder = new StringBuilder(withoutBreaks.Length);
                bool inside = false;
                for (int i = 0; i < withoutBreaks.Length; i++)
                {
                    var c = withoutBreaks[i];

                    // A '<' with no later '>' drops every character after it.
                    if (inside)
                    {
                        if (c == '>')
                        {
                            inside = false;
                        }
                    }
                    else if (c == '<')
                    {
                        inside = true;
                    }
                    else
                    {
                        builder.Append(c);
                    }
                }
                _textToHighlight = builder.ToString();
            }
        }
    }
}
