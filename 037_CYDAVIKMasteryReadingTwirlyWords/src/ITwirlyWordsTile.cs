/*
 * Extends ITile with what a word tile needs: tap, pickup and drop events, drag targets plus a
 * mascot collider, and voice-over playback. Its animations each return an IPromise, so callers can
 * chain walking, jumping, sliding and scaling.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Promises.V1.Interfaces;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    internal interface ITwirlyWordsTile : ITile
    {
        event TwirlyWordsTile.TileInteraction TileTapEvent;
        event TwirlyWordsTile.TileInteraction TilePickedUpEvent;
        event Action TileDroppedEvent;

        /// <summary>
        /// CanPlayVO is write-only: callers can turn voice-over on or off but cannot read the
        /// setting back.
        /// </summary>
        bool CanPlayVO { set; }
        string Text { get; }
        ShelfAnchor CurrentTarget { get; set; }

        void SetRidingState(bool isRiding);
        void SetTargets(Collider mascotCollider, ShelfAnchor[] targets);
        /// <summary>
        /// Optional arguments default to a zero Vector3 and false for both zeroing flags, so
        /// SetParent(parent) alone passes those values.
        /// </summary>
        void SetParent(Transform parent, Vector3 localPositionOverride = new Vector3(), bool zeroLocalPosition = false, bool zeroLocalRotation = false);
        void SetupToWalkOnScreen();
        IPromise WalkHome();
        IPromise WalkOffScreen();
        void Enable(bool toEnable);
        IPromise JumpInPlace();
        IPromise SlideToCenter();
        IPromise SlideToTargetFromCenter(Vector3 targetPosition, Vector3 startPosition);
        IPromise Shrink();
        IPromise Scale();
        IPromise PlayTileVO();
        IPromise PlayExpression(TwirlyWordsTile.Expression expression);
        void Setup(string soundID, string text, Camera camera, bool isWordVO = false);
        void SetTextColor(Color color);
        IPromise JumpToPosition(Vector3 position, float jumpPower, float jumpDuration, float delay);
        void ToggleFrontLayer(bool renderInFront);
        IPromise ReturnToStart(bool allowDrag);
        void Destroy();
    }
}
