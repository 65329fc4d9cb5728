/*
 * Wraps a bone's model and view so game code can move, drag and query one bone without touching
 * either directly. OnReady must run before use: it builds the draggable helper on the bone's root
 * object, caches its BoxCollider and attaches a shadow built from the model's ShadowViewData.
 * Position, State and IsKinematic read and write straight through to the view's transform, the
 * model or the view's rigidbody. The draggable's Dragged event is re-raised with this controller
 * as sender.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using JetBrains.Annotations;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class BoneController : Controller<IBoneModel, IBoneView>, IBoneController
    {
        public event DraggableEventHandler Dragged;

        public Vector3 Position
        {
            get => View.Transform.position;
            set => View.Transform.position = value;
        }

        [Inject]
        private IDraggableFactory _draggableFactory;
        
        [Inject]
        private IShadowFactory _shadowFactory;

        /// <summary>
        /// Only assigned in OnReady, so IsDraggableEnabled must not be used before then.
        /// </summary>
        private IDraggableController _draggable;
        public BoxCollider Collider { get; private set; }
        
        public bool IsDraggableEnabled
        {
            get => _draggable.IsEnabled;
            set => _draggable.IsEnabled = value;
        }

        public BoneState State
        {
            get => Model.State;
            set => Model.State = value;
        }

        public bool IsKinematic
        {
            get => View.IsKinematic;
            set => View.IsKinematic = value;
        }

        public BoneController()
        {
            // An empty handler keeps Dragged non-null, so OnDragged can raise it with no
            // subscribers.
            Dragged = delegate { };
        }
        
        public override void OnReady()
        {
            base.OnReady();
            
            _draggable = _draggableFactory.CreateDefault(View.GameObject);
            _draggable.Dragged += OnDragged;
            Collider = View.Transform.GetComponent<BoxCollider>();
            SetShadow(new ShadowModel(Model.ShadowViewData));
        }

        private void SetShadow(ShadowModel shadowModel)
        {
            var gameObject = View.GameObject;
            
            // The shadow is enabled right away and stored on the view, where MoveAlongPath toggles
            // it.
            var shadow = _shadowFactory.Create(gameObject, shadowModel, false);
            shadow.IsEnabled = true;
            View.Shadow = shadow;
        }

        public void SetParent(Transform parent)
        {
            View.Transform.SetParent(parent, true);
        }

        public IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration)
        {
            return View.JumpToTarget(target, jumpStrength, jumpDuration);
        }

        public IPromise MoveAlongPath(Vector3[] wayPoints, float moveDuration)
        {
            // The shadow's state is captured before hiding it, so the chained UpdateShadowState
            // puts back whatever it was instead of forcing it on; a shadow that was off stays off
            // after the move.
            var wasShadowEnabled = View.Shadow.IsEnabled;
            View.Shadow.IsEnabled = false;

            return View.MoveAlongPath(wayPoints, moveDuration)
                .Chain(UpdateShadowState, wasShadowEnabled);
        }

        [NotNull]
        private IPromise UpdateShadowState(bool toSetShadowState)
        {
            View.Shadow.IsEnabled = toSetShadowState;
            return Promise.Resolved();
        }

        public void CancelAllMoves()
        {
            View.CancelAllMoves();
        }

        private void OnDragged(object sender, DraggableEventArgs args)
        {
            Dragged(this, args);
        }
    }
}
