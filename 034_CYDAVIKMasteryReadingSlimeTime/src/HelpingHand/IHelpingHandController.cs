/*
 * Helping hand controller over its model and view. Its hover, punch and drag calls match
 * IHelpingHandView's, except that punch and follow default to false here, and Enable stands where
 * the view has Show.
 */
using CYDAVIK.Mastery.Reading.SlimeTime.Blurts;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SlimeTime.HelpingHand
{
    internal interface IHelpingHandController : IController<IHelpingHandModel, IHelpingHandView>, IController
    {
        void Enable(bool toEnable);

        void HoverWorldPoint(Vector3 worldPoint, bool punch = false);

        void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);

        void PunchScale(bool toPunch, int loops);

        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);

        void DragFromBlurt(IBlurtController blurt, Vector3 toPosition);
    }
}
