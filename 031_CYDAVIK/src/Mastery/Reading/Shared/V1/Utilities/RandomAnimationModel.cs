/*
 * Holds a random animation's behaviour data and animator state machine. At construction it
 * registers injector middleware that fills the view's animator references by reflection. The
 * middleware acts only on the first RandomAnimationView injected after registration and is then
 * spent. It targets the root itself when animatorPath is empty, and otherwise the child found by
 * that path.
 */
using System.Reflection;
using CYDAVIK.Mastery.Reading.Shared.V1.Animation;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Interfaces;
using CYDAVIK.SpruceMVC.Unity.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    public class RandomAnimationModel : IRandomAnimationModel
    {
        public RandomAnimBehaviorData BehaviorData { get; private set; }
        public AnimatorStateMachine AnimatorStateMachine { get; private set; }

        /// <summary>
        /// Registers a one-time injector step that fills the next injected view's
        /// RandomAnimationView.AnimatorPathKey references from the object at animatorPath (adding a
        /// lifecycle component there when it has none); the factory creates this model's view
        /// right after the model.
        /// </summary>
        public RandomAnimationModel(IUnityViewInjector unityViewInjector, RandomAnimBehaviorData behaviorData, AnimatorStateMachine animatorStateMachine, string animatorPath)
        {
            BehaviorData = behaviorData;
            AnimatorStateMachine = animatorStateMachine;
            unityViewInjector.RegisterMiddleware(new AnimatorPathMiddleware(animatorPath));
        }

        private class AnimatorPathMiddleware : IUnityViewInjectorMiddleware
        {
            /// <summary>
            /// Non-public fields are included so marked fields need not be public; static fields
            /// are not searched.
            /// </summary>
            private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            private readonly string _animatorPath;
            /// <summary>
            /// Set as soon as a matching view arrives, before the target lookup, so even a missing
            /// target uses the middleware up.
            /// </summary>
            private bool _isUsed;

            public AnimatorPathMiddleware(string animatorPath)
            {
                _animatorPath = animatorPath;
            }

            public void Inject(IView view, GameObject root)
            {
                if (_isUsed || !(view is RandomAnimationView))
                {
                    return;
                }
                _isUsed = true;
                var target = string.IsNullOrEmpty(_animatorPath) ? root.transform : root.transform.GetChild(_animatorPath);
                // A null target leaves every marked field of the view unset.
                if (target == null)
                {
                    return;
                }
                foreach (var field in view.GetType().GetFields(Members))
                {
                    var reference = field.GetCustomAttribute<InjectReferenceAttribute>();
                    // Fields with no InjectReference, or with a different path, are left for other
                    // injection.
                    if (reference == null || reference.Path != RandomAnimationView.AnimatorPathKey)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(IUnityLifeCycleComponent))
                    {
                        // A lifecycle field gets the existing component, or a new
                        // UnityLifeCycleComponent added to the target, so this field is never left
                        // null.
                        field.SetValue(view, target.GetComponent<IUnityLifeCycleComponent>() ?? target.gameObject.AddComponent<UnityLifeCycleComponent>());
                    }
                    else
                    {
                        // Other field types get GetComponent of the field's own type, which leaves
                        // the field null when the target lacks that component.
                        field.SetValue(view, target.GetComponent(field.FieldType));
                    }
                }
            }
        }
    }
}
