/*
 * Declares the hand pointer's view operations, matching the controller's calls, so the controller
 * can forward show, hover, drag and punch-scale requests to it.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
    /// <summary>
    /// The hand's pointer; the controller decides when these run.
    /// </summary>
    internal interface IHelpingHandView : IView<IHelpingHandModel>
    {
        void Show(bool toShow);
        void HoverWorldPoint(Vector3 worldPoint, bool punch);
        void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);
        /// <summary>
        /// Only Drag keeps default values for following here; the hover calls must be given punch
        /// and follow explicitly.
        /// </summary>
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
        void StopHover();
        void PunchScale(bool toPunch, int loops);
    }
}
