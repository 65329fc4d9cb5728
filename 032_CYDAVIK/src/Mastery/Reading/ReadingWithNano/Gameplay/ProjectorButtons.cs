using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.ReadingWithNano.Gameplay
{
    /// <summary>
    /// A tappable object of the projector stage; the gameplay listens to Pressed and decides
    /// itself whether the tap counts.
    /// </summary>
    internal abstract class ProjectorButton : MonoBehaviour, IPointerClickHandler
    {
        public event Action Pressed;

        public void OnPointerClick(PointerEventData eventData)
        {
            Pressed?.Invoke();
        }
    }

    /// <summary>
    /// The ear button: Nano reads the page aloud.
    /// </summary>
    internal class PlayButton : ProjectorButton
    {
    }

    /// <summary>
    /// The arrow button: goes to the next page.
    /// </summary>
    internal class NextButton : ProjectorButton
    {
    }

    /// <summary>
    /// The picture on the projector screen: like the ear button, Nano reads the page aloud.
    /// </summary>
    internal class PictureButton : ProjectorButton
    {
    }

    /// <summary>
    /// Yes in the end dialogue: read the story again.
    /// </summary>
    internal class YesButton : ProjectorButton
    {
    }

    /// <summary>
    /// No in the end dialogue: say goodbye and end the game.
    /// </summary>
    internal class NoButton : ProjectorButton
    {
    }
}
