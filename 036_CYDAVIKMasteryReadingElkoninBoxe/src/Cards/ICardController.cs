/*
 * Contract for a word card that pairs an ICardModel with an ICardView. It covers the card's word,
 * sprite, state, position and rotation, a clickable flag with a Clicked event, jump and rotation
 * motions that return promises, and Destroy.
 */
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Cards
{
    internal interface ICardController : IController<ICardModel, ICardView>
    {
        string Word { get; set; }
        Sprite Sprite { get; set; }
        CardState State { get; set; }
        Vector3 Position { get; set; }
        Quaternion Rotation { get; set; }
        bool IsClickable { get; set; }
        void SetParent(Transform parent, bool resetPositionInParent);
        IPromise JumpToPosition(Transform targetTransform, float jumpPower, float jumpDuration, bool isTutorial);
        IPromise RotateToValue(Quaternion finalRotation, float duration);
        void Destroy();
        event ClickableEventHandler Clicked;
    }
}
