/*
 * Drives one tile through its life. Setup stores the sound id, label text and camera, SetTargets
 * supplies the mascot collider and the shelf anchors it may land on, and SetupToWalkOnScreen
 * records the current parent as home. Draggable input arrives in OnDragged, which uses the
 * _dragging flag to tell a tap from a drag, moves the tile under the pointer, and calls Drop on
 * release. Moves and scaling are DOTween tweens that Complete wraps in promises resolving when the
 * tween finishes, so callers can chain the steps.
 */
using System;
using System.Linq;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    /// <summary>
    /// A sound or word tile: tapped it speaks, dragged it follows the finger and lands on the
    /// shelf anchor that accepts it (dropped on the anchor or anywhere on the current mascot), or
    /// walks back to the attach point it started from.
    /// </summary>
    internal class TwirlyWordsTile : Tile, ITwirlyWordsTile
    {
        /// <summary>
        /// Listeners receive the tile itself, so one handler can serve many tiles; the drop event
        /// carries no argument.
        /// </summary>
        public delegate void TileInteraction(ITwirlyWordsTile tile);

        /// <summary>
        /// Names are animator trigger names.
        /// </summary>
        public enum Expression
        {
            /// <summary>
            /// PlayExpression sends the name through ToString, so renaming a member changes the
            /// trigger sent.
            /// </summary>
            Celebrate
        }

        [Inject] private IGameAudioService _audioManager;
        [Inject] private IWaitPromiseService _waitPromiseService;
        /// <summary>
        /// A GameAudioData binding must exist when the tile is injected; only its SFX keys are used
        /// here.
        /// </summary>
        [Inject] private GameAudioData _gameAudioData;

        /// <summary>
        /// Moves and slides take this long; Shrink and Scale take half of it, 0.25.
        /// </summary>
        private const float MoveDuration = 0.5f;
        /// <summary>
        /// Local offset from the home attach point, 12 units along negative x; SetupToWalkOnScreen
        /// and WalkOffScreen both use it.
        /// </summary>
        private static readonly Vector3 OffScreenOffset = new Vector3(-12f, 0f, 0f);

        public event TileInteraction TileTapEvent;
        public event TileInteraction TilePickedUpEvent;
        public event Action TileDroppedEvent;

        public bool CanPlayVO { get; set; } = true;
        public string Text { get; private set; }
        public ShelfAnchor CurrentTarget { get; set; }

        private Camera _camera;
        private Transform _home;
        /// <summary>
        /// Set in Setup so Scale can grow the tile back after Shrink; until then it is one.
        /// </summary>
        private Vector3 _fullScale = Vector3.one;
        private Collider _mascotCollider;
        private ShelfAnchor[] _targets;
        private bool _dragging;

        /// <summary>
        /// The current local scale is taken as full size, so Setup has to run while the tile has
        /// its intended scale and before any Shrink.
        /// </summary>
        public void Setup(string soundID, string text, Camera camera, bool isWordVO = false)
        {
            SoundId = soundID;
            Text = text;
            _camera = camera;
            _fullScale = transform.localScale;
            var label = GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                label.text = text;
            }
        }

        public void SetRidingState(bool isRiding)
        {
            SetAnimatorBool("Riding", isRiding);
        }

        public void SetTargets(Collider mascotCollider, ShelfAnchor[] targets)
        {
            _mascotCollider = mascotCollider;
            _targets = targets;
        }

        /// <summary>
        /// A zero override is also the default, so it only applies when zeroLocalPosition is true;
        /// otherwise SetParent keeps the world position. Rotation is reset independently.
        /// </summary>
        public void SetParent(Transform parent, Vector3 localPositionOverride = new Vector3(), bool zeroLocalPosition = false, bool zeroLocalRotation = false)
        {
            transform.SetParent(parent);
            if (zeroLocalPosition || localPositionOverride != Vector3.zero)
            {
                transform.localPosition = localPositionOverride;
            }
            if (zeroLocalRotation)
            {
                transform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// The attach point the tile stands on becomes its home; the tile waits off screen beside it.
        /// </summary>
        public void SetupToWalkOnScreen()
        {
            // Home is whatever the parent is at this moment; ReturnToStart reparents to it and
            // moves to local zero.
            _home = transform.parent;
            transform.localPosition = OffScreenOffset;
        }

        public IPromise WalkHome()
        {
            return MoveLocal(Vector3.zero);
        }

        public IPromise WalkOffScreen()
        {
            return MoveLocal(OffScreenOffset);
        }

        public void Enable(bool toEnable)
        {
            gameObject.SetActive(toEnable);
        }

        public IPromise JumpInPlace()
        {
            // Jumps with power 0.5 over MoveDuration back onto its own position.
            return JumpToPosition(transform.position, 0.5f, MoveDuration);
        }

        /// <summary>
        /// The centre is the layout that holds the tile's anchor.
        /// </summary>
        public IPromise SlideToCenter()
        {
            // Without an anchor the target is the tile's own position, so the tween runs but the
            // tile stays put.
            var center = CurrentTarget != null ? CurrentTarget.transform.parent.position : transform.position;
            return Complete(transform.DOMove(center, MoveDuration));
        }

        public IPromise SlideToTargetFromCenter(Vector3 targetPosition, Vector3 startPosition)
        {
            // Snaps to startPosition first so the slide always starts from the given point.
            transform.position = startPosition;
            return Complete(transform.DOMove(targetPosition, MoveDuration));
        }

        public IPromise Shrink()
        {
            return Complete(transform.DOScale(Vector3.zero, MoveDuration * 0.5f));
        }

        public IPromise Scale()
        {
            return Complete(transform.DOScale(_fullScale, MoveDuration * 0.5f));
        }

        public IPromise PlayTileVO()
        {
            // With VO off, the promise resolves at once so a chain waiting on it carries on.
            return CanPlayVO ? _audioManager.Play(SoundId) : Promise.Resolved();
        }

        public IPromise PlayExpression(Expression expression)
        {
            return PlayExpression(expression.ToString());
        }

        public void SetTextColor(Color color)
        {
            var label = GetComponentInChildren<TMP_Text>();
            if (label != null)
            {
                label.color = color;
            }
        }

        public IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration, float delay)
        {
            // Waits out the delay through the wait service, then starts the three-argument jump;
            // the returned promise follows that jump.
            return _waitPromiseService.Run(delay).Chain(() => JumpToPosition(position, jumpPower, jumpDuration));
        }

        public void ToggleFrontLayer(bool renderInFront)
        {
            foreach (var tileRenderer in GetComponentsInChildren<Renderer>())
            {
                // Order 1 draws every child renderer in front, 0 puts it back.
                tileRenderer.sortingOrder = renderInFront ? 1 : 0;
            }
        }

        public IPromise ReturnToStart(bool allowDrag)
        {
            // With no home recorded, the tile moves to local zero in its current parent.
            if (_home != null)
            {
                transform.SetParent(_home);
            }
            // Dragging is switched on or off only after the move home finishes.
            return MoveLocal(Vector3.zero).Then(() => IsDraggableEnabled = allowDrag);
        }

        public void Destroy()
        {
            Destroy(gameObject);
        }

        protected override void OnDragged(object sender, DraggableEventArgs args)
        {
            base.OnDragged(sender, args);
            switch (args.DragType)
            {
                case DraggableEventArgs.EventType.Up:
                    // Releasing a drag also raises Up; only a press without a drag is a tap.
                    if (!_dragging)
                    {
                        TileTapEvent?.Invoke(this);
                        PlayTileVO();
                    }
                    break;
                case DraggableEventArgs.EventType.Begin:
                    // Set here and read by the Up case, so a release after dragging is not taken
                    // for a tap.
                    _dragging = true;
                    _audioManager.Play(_gameAudioData.SFXKeys.SfxTilePickup);
                    TilePickedUpEvent?.Invoke(this);
                    break;
                case DraggableEventArgs.EventType.Drag:
                    FollowPointer(args.DragPosition);
                    break;
                case DraggableEventArgs.EventType.End:
                    _dragging = false;
                    // The object hit by the pointer at release picks the target; a missing
                    // PointerEventData gives null and sends the tile home.
                    Drop(args.PointerEventData?.pointerCurrentRaycast.gameObject);
                    break;
            }
        }

        private void FollowPointer(Vector2 screenPosition)
        {
            // Before Setup there is no camera and drag moves are ignored.
            if (_camera == null)
            {
                return;
            }
            // Keeps the tile's current depth from the camera, so it moves in a plane parallel to
            // the screen under the pointer.
            float depth = _camera.WorldToScreenPoint(transform.position).z;
            transform.position = _camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
        }

        /// <summary>
        /// Over the mascot (its shelf included) the tile goes to the first anchor that accepts a
        /// drop and is empty; anywhere else it goes home. Either way the anchor holds the tile
        /// before TileDroppedEvent is raised, so listeners can judge it.
        /// </summary>
        private void Drop(GameObject over)
        {
            _audioManager.Play(_gameAudioData.SFXKeys.SfxTileDrop);
            ShelfAnchor target = null;
            if (over != null && _targets != null)
            {
                // IsChildOf is also true for the collider's own transform, so a hit on the mascot
                // itself counts.
                bool overMascot = _mascotCollider != null && over.transform.IsChildOf(_mascotCollider.transform);
                // E.g. anchors A (full) and B (empty, accepting): over the mascot gives B; over a
                // child of A gives no match, since A is full and B is not its ancestor, so the
                // tile goes home.
                target = _targets.FirstOrDefault(anchor => anchor.CanDrop && !anchor.HasTile && (overMascot || over.transform.IsChildOf(anchor.transform)));
            }

            if (target != null)
            {
                target.AddTile(this);
                // Snaps the world position onto the anchor; the parent is not changed here.
                transform.position = target.transform.position;
            }
            else
            {
                // Not awaited, so TileDroppedEvent is raised while the tile is still moving home.
                ReturnToStart(true);
            }
            TileDroppedEvent?.Invoke();
        }

        private IPromise MoveLocal(Vector3 localPosition)
        {
            // Local move, so the destination is relative to the current parent.
            return Complete(transform.DOLocalMove(localPosition, MoveDuration));
        }

        private static IPromise Complete(Tween tween)
        {
            var promise = new Promise();
            // A tween killed before it ends does not call OnComplete, so its promise then stays
            // pending.
            tween.OnComplete(promise.Resolve);
            return promise;
        }
    }
}
