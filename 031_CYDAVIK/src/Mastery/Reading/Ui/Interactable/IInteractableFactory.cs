/*
 * Builds a default Interactable on a game object; the dragging camera defaults to null.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Interactable
{
    public interface IInteractableFactory
    {
        Interactable CreateDefault(GameObject gameObject, Camera draggingCamera = null);
    }
}
