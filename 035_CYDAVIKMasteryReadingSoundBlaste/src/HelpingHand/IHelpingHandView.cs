/*
 * Declares the helping hand view: showing or hiding the hand, plus hover, punch and drag motions.
 * Unlike the controller, its hover calls give no defaults for punch and follow.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
    internal interface IHelpingHandView
       : IView<IHelpingHandModel> // IView
    {
        // METHODS
        void Show(bool toShow);
        void HoverWorldPoint(Vector3 worldPoint, bool punch);
        void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);
        void PunchScale(bool toPunch, int loops);
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
    }
}
