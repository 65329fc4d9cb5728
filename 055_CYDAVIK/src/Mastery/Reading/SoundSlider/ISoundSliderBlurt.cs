/*
 * Contract for a draggable letter token in the sound slider game, extending the shared blurt
 * interface. It holds a letter, plays its phoneme, moves between slots, gutter and start, and can
 * turn into a tile. Members that return promises let callers wait for the motion or audio to
 * finish.
 */
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal interface ISoundSliderBlurt : IBlurt
    {
        string Letter { get; }
        bool AllowInteractions { get; set; }
        void SetAsPlayableBlurt(ParticleSystem particleSystem);
        IPromise PlayPhoneme(float delayAfter = 0);
        void ForceCorrectAnswer(SoundSliderToken targetToken);
        IPromise ForceTap();
        void SetAnchors(Transform firstSlot, Transform boardCenterAnchor, Transform gutterAnchor);

        void SetParent(Transform parent, bool zeroLocalPosition = false);
        void Setup(LetterData letterData, Camera camera, string colorName);
        event SoundSliderBlurt.OnFlickDelegate OnSlide;
        /// <summary>
        /// Lets the blurt ask its owner for the nearest token; the delegate type is declared on
        /// SoundSliderBlurt.
        /// </summary>
        event SoundSliderBlurt.GetClosestTokenDelegate GetClosestToken;
        IPromise ShiftToSlot(Vector3 position, float jumpPower, float jumpDuration, float delay);
        SoundSliderTile TurnIntoTile();
        void ToggleFrontLayer(bool renderInFront);
        void TravelGutterToReturnShoot();
        void ReturnSlideToStart();
        void DropIn(int index, float delay);
    }
}
