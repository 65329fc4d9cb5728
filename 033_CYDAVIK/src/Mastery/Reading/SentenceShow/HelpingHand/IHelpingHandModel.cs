namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
    /// <summary>
    /// IsEnabled is the state the controller sets when it shows or hides the hand.
    /// </summary>
    internal interface IHelpingHandModel
    {
        bool IsEnabled { get; set; }
        HelpingHandViewData ViewData { get; }
    }
}
