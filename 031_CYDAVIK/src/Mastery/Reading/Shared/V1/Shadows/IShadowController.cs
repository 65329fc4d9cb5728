/*
 * Controller for a shadow: it has an enabled flag and an auto OnEnable/OnDisable flag, takes a
 * shadow transform, and sets transparency.
 */
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public interface IShadowController : IController<IShadowModel, IShadowView>
    {
        bool IsEnabled { get; set; }
        bool AutoOnEnableOnDisable { get; set; }
        void SetShadowTransform(Transform shadowTransform);
        void SetTransparency(float transparency);
    }
}
