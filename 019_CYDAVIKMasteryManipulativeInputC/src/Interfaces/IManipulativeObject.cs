/*
 * Contract for a GameObject that reports pointer input to plain callbacks, each receiving the
 * GameObject. It has one add and one remove method per event kind, and an Interactable switch. In
 * ManipulativeObject, the only implementer shown, that switch turns pointer hit-testing on its
 * colliders and UI graphics on or off.
 */
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces
{
    public interface IManipulativeObject
    {
        GameObject GameObject { get; }
        bool Interactable { get; set; }
        void AddClickListener(Action<GameObject> callback);
        void AddPointerDownListener(Action<GameObject> callback);
        void AddPointerUpListener(Action<GameObject> callback);
        void AddPointerEnterListener(Action<GameObject> callback);
        void AddPointerExitListener(Action<GameObject> callback);
        void RemoveClickListener(Action<GameObject> callback);
        void RemovePointerDownListener(Action<GameObject> callback);
        void RemovePointerUpListener(Action<GameObject> callback);
        void RemovePointerEnterListener(Action<GameObject> callback);
        void RemovePointerExitListener(Action<GameObject> callback);
    }
}
