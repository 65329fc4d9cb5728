/*
 * Passes helping-hand requests straight through to the view. Only Enable also touches the model,
 * recording the enabled flag before the view shows or hides the hand.
 */
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
   internal class HelpingHandController : Controller<IHelpingHandModel, IHelpingHandView>, IHelpingHandController
   {
      public void Enable(bool toEnable)
      {
         // Only this method writes the model's enabled flag. Calling the view's Show directly
         // changes visibility but leaves the flag as it was.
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

      public void PunchScale(bool toPunch, int loops)
      {
         View.PunchScale(toPunch, loops);
      }
   }
}
