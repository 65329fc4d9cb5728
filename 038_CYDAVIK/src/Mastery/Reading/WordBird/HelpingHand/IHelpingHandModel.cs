/*
 * Holds the helping hand's enabled flag and the view data it is built from.
 */
namespace CYDAVIK.Mastery.Reading.WordBird.HelpingHand
{
	internal interface IHelpingHandModel
	{
		bool IsEnabled { get; set; }
		HelpingHandViewData ViewData { get; }
	}
}
