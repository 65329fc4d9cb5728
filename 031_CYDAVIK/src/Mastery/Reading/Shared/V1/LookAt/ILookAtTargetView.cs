/*
 * View side of the look-at pair: it holds the target transform, switches the look animation on or
 * off, updates the face from elapsed time and exposes its Unity life cycle component.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    public interface ILookAtTargetView : IView<ILookAtTargetModel>, IView
    {
        Transform TargetTransform { get; set; }
        IUnityLifeCycleComponent UnityLifeCycleComponent { get; }

        void Init(Transform objectTransform);
        void EnableLookAnimation(bool truth);
        void UpdateFace(float elapsedTime);
    }
}
