/*
 * Label strings for addressable loads; WrongAnswerFeedback fills the count into the format, so a
 * count of 3 gives "wa_3".
 */
namespace CYDAVIK.TimelineImporter.Constants
{
    public static class TimelineAddressableLabels
    {
        private const string _wafLabelFormat    = "wa_{0}";
        public const  string CorrectAnswerFeedback = "ca";
        public const  string Teaching              = "teaching";
        public static string WrongAnswerFeedback(int waCount) => string.Format(_wafLabelFormat, waCount);
    }
}
