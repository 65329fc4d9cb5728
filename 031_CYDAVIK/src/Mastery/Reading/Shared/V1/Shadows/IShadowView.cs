/*
 * Shadow view with its own transform and a separately settable shadow transform; it exposes
 * transparency and Update so that a controller can drive them.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public interface IShadowView : IView<IShadowModel>
    {
        Transform Transform { get; }
        IUnityLifeCycleComponent LifeCycleComponent { get; }
        Transform ShadowTransform { get; set; }
        void SetTransparency(float transparency);
        void Update();
    }
}
