/*
 * Contract for activity transitions. Init takes a JSON token of addressable keys and Deinit ends
 * use of the service. Each of the three triggers reports through callbacks when the next screen
 * can be loaded and, optionally, when the animation completes; each also accepts optional parent
 * transforms.
 */
using System;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace CYDAVIK.TemplatesCommon.API.Services
{
    public interface IActivityTransitionService
    {
        UniTask Init(JToken activityTransitionAddressableKeys);
        void TriggerIntroAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null,
            Transform introParentTransform = null, Transform transitionParentTransform = null);

        void TriggerOutroAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null,
            Transform outroParentTransform = null, Transform transitionParentTransform = null);

        void TriggerTransitionAnimation(Action onLoadNextScreenReady, Action onAnimationComplete = null,
            Transform transitionParentTransform = null);

        void Deinit();
    }
}
