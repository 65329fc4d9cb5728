/*
 * Declares the view contract for a card. It exposes the card's GameObject, sprite, position and
 * rotation, re-parenting and text, and Destroy. Its jump and rotate animations return promises, so
 * callers can chain work on their completion.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal interface ICardView : IView<ICardModel>
    {
        GameObject GameObject { get; }
        Sprite Sprite { get; set; }
        Vector3 Position { get; set; }
        Quaternion Rotation { get; set; }
        void SetParent(Transform parent, bool resetPositionInParent);
        void SetText(string text);
        IPromise JumpToPosition(Transform targetTransform, float jumpPower, float jumpDuration, bool isTutorial);
        IPromise RotateToValue(Quaternion finalRotation, float duration);
        void Destroy();
    }
}
