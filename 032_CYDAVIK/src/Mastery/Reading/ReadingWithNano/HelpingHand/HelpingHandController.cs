/*
 * Passes helping hand commands straight through to the view, keeping no state of its own. The one
 * exception is Enable, which also records the flag in the model. All motion, tween and coroutine
 * handling lives in HelpingHandView.
 */
using DG.Tweening;
using UnityEngine;
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
    internal class HelpingHandController : Controller<IHelpingHandModel, IHelpingHandView>, IHelpingHandController
    {
        /// <summary>
        /// The model flag is written before the view is shown or hidden, so the model holds the
        /// last requested state even though the view does not read it here.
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
            View.PunchScale(toPunch, loops);
        }
    }
}
