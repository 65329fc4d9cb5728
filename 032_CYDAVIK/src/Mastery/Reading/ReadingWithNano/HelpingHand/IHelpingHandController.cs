/*
 * Declares the controller side of the helping-hand model-view-controller trio. It can enable the
 * hand, hover it over a point or a transform, stop hovering, pulse its scale, and animate a drag
 * between two positions.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
  internal interface IHelpingHandController : IController<IHelpingHandModel, IHelpingHandView>
  {
    void Enable(bool toEnable);
    void HoverWorldPoint(Vector3 worldPoint, bool punch = false);
    void HoverWorldTransform(Transform worldTransform, bool punch = false, bool follow = false);
    void StopHover();

    void PunchScale(bool toPunch, int loops);
    void Drag(
      Vector3 fromPosition, 
      Vector3 toPosition, 
      bool follow = false, 
      Transform transformToFollow = null
    );
  }
}
