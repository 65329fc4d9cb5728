/*
 * Holds the helping hand's enabled flag, which the controller sets, and its view data, which is
 * fixed at construction.
 */
using CYDAVIK.SpruceMVC.Interfaces;


namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
	internal class HelpingHandModel : IHelpingHandModel
	{
		public bool IsEnabled { get; set; }
		public HelpingHandViewData ViewData { get; private set; }

		public HelpingHandModel(HelpingHandViewData viewData)
		{
			ViewData = viewData;
		}
	}
}
