/*
 * View contract for an animated texture: it exposes a Transform and a Unity life cycle component
 * for its controller to use.
 */
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public interface IAnimatedTextureView : IView
    {
        Transform Transform { get; }
        IUnityLifeCycleComponent LifeCycleComponent { get; }
    }
}
