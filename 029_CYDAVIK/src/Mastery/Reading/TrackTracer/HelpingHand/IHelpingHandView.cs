/*
 * Operations a view bound to the helping hand model offers: showing or hiding the hand, hovering a
 * point or transform, dragging between positions, and punch scaling.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    internal interface IHelpingHandView : IView<IHelpingHandModel>
    {
        void Show(bool toShow);
        void HoverWorldPoint(Vector3 worldPoint, bool punch);
        void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow, Transform transformToFollow);
        void StopHover();
        void PunchScale(bool toPunch, int loops);
    }
}
