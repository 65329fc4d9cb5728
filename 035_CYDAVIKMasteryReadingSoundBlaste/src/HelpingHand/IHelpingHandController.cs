/*
 * Declares the helping hand controller, which adds calls to the MVC controller base to enable the
 * hand, hover it over a point or transform, punch its scale and drag it. Apart from Enable, each
 * call has a same-named view method.
 */
using CYDAVIK.Mastery.Reading.SoundBlaster.GameData;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.HelpingHand
{
    internal interface IHelpingHandController
        : IController<IHelpingHandModel, IHelpingHandView> // IController<...>
    {
        // METHODS
        void Enable(bool toEnable);
        void HoverWorldPoint(Vector3 worldPoint, bool punch = false);
        void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);
        void PunchScale(bool toPunch, int loops);
        void Drag(Vector3 fromPosition, Vector3 toPosition, bool follow = false, Transform transformToFollow = null);
    }
}
