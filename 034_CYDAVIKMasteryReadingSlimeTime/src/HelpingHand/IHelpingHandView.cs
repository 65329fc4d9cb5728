/*
 * Helping hand view bound to IHelpingHandModel; HoverWorldPoint and HoverWorldTransform require
 * punch and follow, which the controller lets callers omit, and DragFromBlurt starts from a blurt
 * controller.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand
{
    internal interface IHelpingHandView : IView<IHelpingHandModel>, IView
    {
        void Show(bool toShow);

        void HoverWorldPoint(Vector3 worldPoint, bool punch);

        void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);

        void PunchScale(bool toPunch, int loops);

        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);

        void DragFromBlurt(IBlurtController blurt, Vector3 toPosition);
    }
}
