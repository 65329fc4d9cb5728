using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.HelpingHand
{
    /// <summary>
    /// The guiding hand: shows it and points or drags it at world positions.
    /// </summary>
    internal interface IHelpingHandController : IController<IHelpingHandModel, IHelpingHandView>
    {
        void Enable(bool toEnable);
        void HoverWorldPoint(Vector3 worldPoint, bool punch = false);
        /// <summary>
        /// With follow set, the hand keeps tracking the transform as it moves.
        /// </summary>
        void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
        void StopHover();
        void PunchScale(bool toPunch, int loops);
    }
}
