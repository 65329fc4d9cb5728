/*
 * Wraps one goal box's view data so that its view can read the child paths.
 */
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
	internal class GoalBoxModel : IGoalBoxModel
	{
		public GoalBoxViewData ViewData { get; private set; }
		
		public GoalBoxModel(GoalBoxViewData viewData)
		{
			ViewData = viewData;
		}
	}
}
