/*
 * Gives the controller the root Transform it resolves children from, and the lifecycle component
 * whose Destroyed event leads to disposal.
 */
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class AnimatedTextureView :
        View,
        IAnimatedTextureView
    {
        [InjectReference] public Transform Transform { get; private set; }
        [InjectReference] public IUnityLifeCycleComponent LifeCycleComponent { get; private set; }
    }
}
