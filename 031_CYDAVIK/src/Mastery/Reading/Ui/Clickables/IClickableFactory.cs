/*
 * Adds clickable behaviour to a game object, with a default or a supplied model.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Clickables
{
    public interface IClickableFactory
    {
        IClickableController CreateDefault(GameObject gameObject);
        IClickableController Create(GameObject gameObject, IClickableModel clickableModel);
    }
}
