/*
 * Wraps the chickadee view. OnReady attaches the factory's default clickable to the view's game
 * object and re-raises its clicks as ChickadeeClicked, while the other members pass straight
 * through to the view.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Chickadee
{
    /// <summary>
    /// Passes animator calls on to the view and raises ChickadeeClicked when the bird is tapped.
    /// </summary>
    internal class ChickadeeController : Controller<IChickadeeModel, IChickadeeView>, IChickadeeController
    {
        [Inject] private IClickableFactory _clickableFactory;
        private IClickableController _clickable;

        public IGameWorldController WorldController { get; set; }
        /// <summary>
        /// Starts with an empty handler, so the relay can raise it with no subscribers.
        /// </summary>
        public event ClickableEventHandler ChickadeeClicked = (s, a) => { };
        public Transform MyTransform => View.MyTransform;

        public override void OnReady()
        {
            base.OnReady();
            _clickable = _clickableFactory.CreateDefault(View.GameObject);
            // The lambda reads the event when a click arrives, so handlers added after OnReady are
            // also called.
            _clickable.ButtonClicked += (s, a) => ChickadeeClicked(s, a);
        }

        public void SetTrigger(ChickadeeAnimationNames name) => View.SetTrigger(name);
        public void SetFloat(ChickadeeAnimationNames name, float value) => View.SetFloat(name, value);
        public void SetBool(ChickadeeAnimationNames name, bool isOn) => View.SetBool(name, isOn);
        public void SetInt(ChickadeeAnimationNames name, int value) => View.SetInt(name, value);
        public void Reset() => View.Reset();
        public bool IsCurrentTag(string tag) => View.IsCurrentTag(tag);
        public string GetChickeeAnimString(ChickadeeAnimationNames animName) => View.GetChickeeAnimString(animName);
    }
}
