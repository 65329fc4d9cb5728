/*
 * Carries the two child paths a goal box view looks up: the one holding its hitbox renderer and
 * its blurt snap point.
 */
namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
	internal class GoalBoxViewData
	{
		public string HitboxPath { get; private set; }
		public string BlurtSnapPath { get; private set; }
		
		public GoalBoxViewData(string hitboxPath, string blurtSnapPath)
		{
			HitboxPath = hitboxPath;
			BlurtSnapPath = blurtSnapPath;
		}
	}
}
