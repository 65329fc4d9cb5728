/*
 * Turns calls from the rest of the game into changes on the helping-hand view. Enable records the
 * on/off state in the model and then shows or hides the view. The hover, drag, stop and punch
 * calls pass their arguments straight to the matching view method and do not touch the model.
 */
using UnityEngine;

using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Interfaces;


namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
	internal class HelpingHandController : Controller<IHelpingHandModel, IHelpingHandView>, IHelpingHandController
	{
		/// <summary>
		/// Model.IsEnabled is the only state this controller writes. No other method checks it, so
		/// they still reach the view while the hand is disabled.
		/// </summary>
		public void Enable(bool toEnable)
		{
			Model.IsEnabled = toEnable;

			View.Show(toEnable);
		}

		public void HoverWorldPoint(Vector3 worldPoint, bool punch = false)
		{
			View.HoverWorldPoint(worldPoint, punch);
		}

		public void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false)
		{
			View.HoverWorldTransform(worldTransform, punch, follow);
		}

		public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null)
		{
			View.Drag(fromPosition, toPosition, follow, transformToFollow);
		}

		public void StopHover()
		{
			View.StopHover();
		}

		public void PunchScale(bool toPunch, int loops)
		{
			View.PunchScale(toPunch,loops);
		}
	}
}
