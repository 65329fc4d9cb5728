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
}
