/*
 * Drives a Unity Animator from a parameter bundle and relays lifecycle events from an injected
 * component. After OnReady subscribes to that component, its Destroyed, Disabled and Enabled
 * events are re-raised by this view. TriggerAnimation acts only while the externally set IsEnabled
 * flag is true.
 */
using System;
using CYDAVIK.SpruceMVC;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    public class RandomAnimationView : View<IRandomAnimationModel>, IRandomAnimationView
    {
        [InjectReference(AnimatorPathKey)]
        private Animator _animator;
        [InjectReference(AnimatorPathKey)]
        private IUnityLifeCycleComponent _unityLifeCycleComponent;

        public bool IsEnabled { get; set; }
        public event EventHandler Destroyed;
        public event EventHandler Disabled;
        public event EventHandler Enabled;

        public const string AnimatorPathKey = "@view.animatorpath";

        public override void OnReady()
        {
            base.OnReady();
            // Empty delegates let the relays invoke without null checks; because these assignments
            // replace any earlier handlers, subscribers must attach after OnReady.
            Destroyed = delegate {  };
            Disabled = delegate {  };
            Enabled = delegate {  };
            _unityLifeCycleComponent.Destroyed += OnDestroyed;
            _unityLifeCycleComponent.Disabled += OnDisabled;
            _unityLifeCycleComponent.Enabled += OnEnabled;
        }

        public void TriggerAnimation(RandomAnimParameter parameter)
        {
            // While disabled the call is simply dropped; nothing is queued for later.
            if(!IsEnabled)
                return;
            
            if (_animator != null)
            {
                // Each parameter kind is applied on its own when its name is non-empty, so one
                // call can mix them; e.g. FloatName "Speed" plus TriggerName "Jump" sets Speed,
                // then fires Jump.
                if (!string.IsNullOrEmpty(parameter.FloatName))
                {
                    _animator.SetFloat(parameter.FloatName, parameter.FloatValue);
                }

                if (!string.IsNullOrEmpty(parameter.IntName))
                {
                    _animator.SetInteger(parameter.IntName, parameter.IntValue);
                }

                if (!string.IsNullOrEmpty(parameter.BoolName))
                {
                    _animator.SetBool(parameter.BoolName, parameter.BoolValue);
                }

                if (!string.IsNullOrEmpty(parameter.TriggerName))
                {
                    _animator.SetTrigger(parameter.TriggerName);
                }
            }
        }
        
        private void OnDestroyed(object sender, EventArgs e)
        {
            // Re-raised with this view, not the lifecycle component, as sender.
            Destroyed(this, e);
        }

        private void OnDisabled(object sender, EventArgs e)
        {
            Disabled(this, e);
        }
        
        private void OnEnabled(object sender, EventArgs e)
        {
            Enabled(this, e);
        }
    }
}
