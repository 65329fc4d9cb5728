/*
 * Gets an Interactable from the container so its injected fields are filled, then calls Init with
 * the given object and camera.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Ui.Interactable
{
    public class InteractableFactory : IInteractableFactory
    {
        [Inject]
        private IContainer container;

        public Interactable CreateDefault(GameObject gameObject, Camera draggingCamera = null)
        {
            var draggableClass = container.Resolve<Interactable>();
            draggableClass.Init(gameObject, draggingCamera);
            return draggableClass;
        }
    }
}
