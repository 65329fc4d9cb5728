/*
 * Forwards helping-hand commands to the view. Enable also records the enabled flag in the model.
 * Every other method passes its arguments through unchanged, so pointer motion, punching and
 * following are decided entirely by the view.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand {

    internal class HelpingHandController : Controller<IHelpingHandModel, IHelpingHandView>, IHelpingHandController {

        public void Enable(bool toEnable) {
            // The model flag is set first, then the view is shown or hidden with the same value,
            // so the two stay in step for calls made here.
            Model.IsEnabled = toEnable;
            View.Show(toEnable);
        }

        public void HoverWorldPoint(Vector3 worldPoint, bool punch = false) {
            View.HoverWorldPoint(worldPoint, punch);
        }

        public void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false) {
            View.HoverWorldTransform(worldTransform, punch, follow);
        }

        public void DragFromBlurt(IBlurtController blurt, Vector3 toPosition) {
            View.DragFromBlurt(blurt, toPosition);
        }

        public void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null) {
            View.Drag(fromPosition, toPosition, follow, transformToFollow);
        }

        public void PunchScale(bool toPunch, int loops) {
            View.PunchScale(toPunch, loops);
        }

    }

}
