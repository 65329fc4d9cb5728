/*
 * Declares view operations that mirror the controller's hover, punch-scale and drag calls, plus
 * Show. Unlike the controller's versions, the hover methods here take punch and follow with no
 * default values.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.Mastery.Reading.ReadingWithNano.GameWorld;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.HelpingHand
{
  internal interface IHelpingHandView : IView<IHelpingHandModel>
  {
    void Show(bool toShow);
    void HoverWorldPoint(Vector3 worldPoint, bool punch);
    void HoverWorldTransform(Transform worldTransform, bool punch, bool follow);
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
