using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Analytics
{
    /// <summary>
    /// The narrator spoke a word while the child dragged the slider along with it.
    /// </summary>
    internal class Speak_Word : AnalyticsEvent
    {
        public string Word { get; set; }
        public int WordIdx { get; set; }
        public int SliderWordIdx { get; set; }
        public float SliderWordPct { get; set; }
        public float SliderTotalPct { get; set; }

        public Speak_Word() : base("Speak_Word")
        {
        }
    }

    /// <summary>
    /// The slider passed over a word while the child read on their own.
    /// </summary>
    internal class Slider_Read : AnalyticsEvent
    {
        public string Word { get; set; }
        public int WordIdx { get; set; }
        public long TimeElapsed { get; set; }

        public Slider_Read() : base("Slider_Read")
        {
        }
    }

    /// <summary>
    /// The child started dragging the slider from its start over the page's words.
    /// </summary>
    internal class Slider_Start : AnalyticsEvent
    {
        public string[] SentenceWords { get; set; }

        public Slider_Start() : base("Slider_Start")
        {
        }
    }

    /// <summary>
    /// The child let go of the slider at its end; durations in milliseconds.
    /// </summary>
    internal class Slider_End : AnalyticsEvent
    {
        public long Duration { get; set; }
        public long SentenceDuration { get; set; }

        public Slider_End() : base("Slider_End")
        {
        }
    }
}
