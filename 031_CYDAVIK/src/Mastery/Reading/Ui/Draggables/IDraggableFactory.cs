/*
 * Adds drag behaviour to a game object, with a default or a supplied model.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public interface IDraggableFactory
    {
        IDraggableController CreateDefault(GameObject gameObject);
        IDraggableController Create(GameObject gameObject, IDraggableModel clickableModel);
    }
}
