/*
 * Declares the hint hand's controller over its model and view: turning it on or off, hovering over
 * a world point or transform, dragging between two positions, stopping the hover and punching its
 * scale.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.HelpingHand
{
    /// <summary>
    /// Moves the hint hand to show the learner where to trace.
    /// </summary>
    internal interface IHelpingHandController : IController<IHelpingHandModel, IHelpingHandView>
    {
        void Enable(bool toEnable);
        void HoverWorldPoint(Vector3 worldPoint, bool punch = false);
        void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
        void StopHover();
        void PunchScale(bool toPunch, int loops);
    }
}
