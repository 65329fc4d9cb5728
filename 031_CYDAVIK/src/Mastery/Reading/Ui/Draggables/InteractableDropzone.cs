/*
 * Marks a GameObject as a drop target with an owner transform, a name and an interactable flag,
 * all set in the Inspector.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Draggables
{
    public class InteractableDropzone : MonoBehaviour
    {
        public Transform Owner;
        public string Name = "";
        public bool IsInteractable = true;
    }
}
