/*
 * Controls the cuckoo. OnReady attaches the factory's default clickable to the view's object and
 * relays its clicks through CuckooClicked. The event is read at click time, so later subscribers
 * are reached. Animator calls, the tile-drop trigger and the tile parent pass straight to the
 * view.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Mastery.Reading.WordBird.GameWorld;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.Cuckoo
{
    /// <summary>
    /// Passes animator calls on to the view and raises CuckooClicked when the bird is tapped.
    /// </summary>
    internal class CuckooController : Controller<ICuckooModel, ICuckooView>, ICuckooController
    {
        [Inject] private IClickableFactory _clickableFactory;
        private IClickableController _clickable;

        public IGameWorldController WorldController { get; set; }
        /// <summary>
        /// Starts with an empty handler, so the relay can raise it with no subscribers.
        /// </summary>
        public event ClickableEventHandler CuckooClicked = (s, a) => { };
        public Transform MyTransform => View.MyTransform;
        /// <summary>
        /// The object tiles hang under, as resolved by the view in its OnReady.
        /// </summary>
        public GameObject TileParentGameObject => View.TileParentGameObject;

        public override void OnReady()
        {
            base.OnReady();
            _clickable = _clickableFactory.CreateDefault(View.GameObject);
            _clickable.ButtonClicked += (s, a) => CuckooClicked(s, a);
        }

        public void SetTrigger(CuckooAnimationNames name) => View.SetTrigger(name);
        public void SetFloat(CuckooAnimationNames name, float value) => View.SetFloat(name, value);
        public void SetBool(CuckooAnimationNames name, bool isOn) => View.SetBool(name, isOn);
        public void SetInt(CuckooAnimationNames name, int value) => View.SetInt(name, value);
        /// <summary>
        /// The number fills the view's drop-tile name format, so each number fires its own trigger.
        /// </summary>
        public void SetDropTileTrigger(int num) => View.SetDropTileTrigger(num);
        public void Reset() => View.Reset();
        public bool IsCurrentTag(string tag) => View.IsCurrentTag(tag);
        public string GetCuckooAnimString(CuckooAnimationNames animName) => View.GetCuckooAnimString(animName);
    }
}
