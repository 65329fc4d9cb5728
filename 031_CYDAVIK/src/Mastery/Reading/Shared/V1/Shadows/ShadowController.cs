/*
 * Drives one shadow through the update loop. Enabling registers UpdateShadow with the update
 * service under the model's UpdateType, so the view repositions the shadow on each tick. Disabling
 * unregisters it and hides the shadow object. OnReady subscribes to the view's lifecycle events:
 * enable and disable toggle the shadow when AutoOnEnableOnDisable is set, and destroy always
 * unregisters. Model.IsEnabled is the single enabled flag that the setter writes and UpdateShadow
 * checks.
 */
using System;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    /// <summary>
    /// Base Unity MVC Controller for all shadows.
    /// </summary>
    public class ShadowController : Controller<IShadowModel, IShadowView>, IShadowController
    {
        #region Dependencies

        [Inject]
        private IUpdateService _updateService;

        #endregion

        /// <summary>
        /// Defaults to true, so enabling or disabling the owner's GameObject turns the shadow on or
        /// off through IsEnabled.
        /// </summary>
        private bool _autoOnEnableOnDisable = true;

        public bool IsEnabled
        {
            get => Model.IsEnabled;
            set => SetEnabled(value);
        }

        public bool AutoOnEnableOnDisable
        {
            get => _autoOnEnableOnDisable;
            set => _autoOnEnableOnDisable = value;
        }

        public override void OnReady()
        {
            base.OnReady();

            View.LifeCycleComponent.Disabled += OnViewDisabled;
            View.LifeCycleComponent.Enabled += OnViewEnabled;
            View.LifeCycleComponent.Destroyed += OnViewDestroyed;
        }

        /// <summary>
        /// Steps run in order: register or remove the update callback, then show or hide the shadow
        /// object, then record the flag. The show or hide step is skipped while no shadow transform
        /// has been attached yet.
        /// </summary>
        private void SetEnabled(bool toEnable)
        {
            if (toEnable)
            {
                _updateService.AddUpdateCallback(Model.ViewData.UpdateType, UpdateShadow);
            }
            else
            {
                _updateService.RemoveUpdateCallback(Model.ViewData.UpdateType, UpdateShadow);
            }
            
            if (View.ShadowTransform != null)
            {
                View.ShadowTransform.gameObject.SetActive(toEnable);
            }
           
            Model.IsEnabled = toEnable;
        }

        public void SetShadowTransform(Transform shadowTransform)
        {
            View.ShadowTransform = shadowTransform;
            // A value of 1 lerps fully to OffColor, whose alpha is 0, so a newly attached shadow
            // stays invisible until its first Update.
            SetTransparency(1);
        }

        public void UpdateShadow(float deltaTime)
        {
            // Drops any tick that arrives while the model is disabled.
            if (!Model.IsEnabled) return;
            View.Update();
        }

        private void OnViewDisabled(object sender, EventArgs args)
        {
            if (_autoOnEnableOnDisable)
            {
                IsEnabled = false;
            }
        }
        private void OnViewEnabled(object sender, EventArgs args)
        {
            if (_autoOnEnableOnDisable)
            {
                IsEnabled = true;
            }
        }
        
        private void OnViewDestroyed(object sender, EventArgs args)
        {
            // Runs whatever AutoOnEnableOnDisable is, so a destroyed view is never updated again.
            _updateService.RemoveUpdateCallback(Model.ViewData.UpdateType, UpdateShadow);
        }
        
        public void SetTransparency(float transparency)
        {
            View.SetTransparency(transparency);
        }
    }
}
