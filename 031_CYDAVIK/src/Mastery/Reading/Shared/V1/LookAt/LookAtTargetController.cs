/*
 * MVC controller for one look-at viewer. It forwards the target to its view, tracks its enabled
 * state and the time since it was last disabled, and adds or removes itself from the look-at
 * service as its GameObject is enabled, disabled or destroyed. The service calls Update each late
 * update, and face motion starts only once the configured delay has passed.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    using UnityEngine;
    using KrakenIoc.Core.V1;
    using SpruceMVC.Core;

    public class LookAtTargetController : Controller<ILookAtTargetModel, ILookAtTargetView>, ILookAtTargetController
    {
        [Inject]
        private ILookAtService _lookAtService;

        private bool _isEnabled;

        private float _animationDelayTime;
        private float _currentTime;

        public Transform TargetTransform
        {
            get { return View.TargetTransform; }
            set { View.TargetTransform = value; }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetIsEnabled(value); }
        }

        public GameObject Source { get; set; }

        public void Init(Transform objectTransform)
        {
            View.Init(objectTransform);
        }

        public override void OnReady()
        {
            base.OnReady();

            View.UnityLifeCycleComponent.Destroyed += OnDestroyed;
            View.UnityLifeCycleComponent.Disabled += OnDisabled;
            View.UnityLifeCycleComponent.Enabled += OnEnabled;

            _currentTime = 0;
            // The delay comes from the model's view data, so the model must carry ViewData by the
            // time OnReady runs.
            _animationDelayTime = Model.ViewData.DelayTime;
        }

        private void SetIsEnabled(bool truth)
        {
            _isEnabled = truth;

            // Only disabling resets the timer, so after re-enabling, the delay applies again from
            // zero.
            if (!truth)
            {
                _currentTime = 0;
            }

            View.EnableLookAnimation(truth);
        }

        public void Update(float deltaTime)
        {
            // Running total since the last reset; with a DelayTime of 0.5 and 0.25-second frames,
            // the totals are 0.25 and then 0.5, and UpdateFace is first called at 0.5.
            _currentTime += deltaTime;

            if (_currentTime < _animationDelayTime)
                return;

            View.UpdateFace(_currentTime);
        }

        public void OnDestroyed(object sender, System.EventArgs e)
        {
            _lookAtService.RemoveViewer(this);
        }

        public void OnDisabled(object sender, System.EventArgs e)
        {
            _lookAtService.RemoveViewer(this);
        }

        public void OnEnabled(object sender, System.EventArgs e)
        {
            _lookAtService.AddViewer(this);
        }
    }
}
