/*
 * Attaches ManipulativeObject components to GameObjects, or finds the ones already there.
 * Registering a GameObject twice returns the same component. The array overload delegates element
 * by element to the single overload.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Exceptions;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.MonoBehaviours;
using UnityEngine;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services
{
    public class ManipulativeRegistrationService : IManipulativeRegistrationService
    {
        public IManipulativeObject RegisterGameObjectAsManipulative(GameObject gameObject)
        {
            // The check uses Unity's overloaded ==, so a destroyed GameObject is rejected here as
            // well as a true null.
            if (null == gameObject)
            {
                throw new ManipulativeComponentServiceNullGameObjectException();
            }

            IManipulativeObject manipulativeObject = gameObject.GetComponent<IManipulativeObject>();

            if (manipulativeObject == null)
            {
                manipulativeObject = gameObject.AddComponent<ManipulativeObject>();
            }

            return manipulativeObject;
        }

        public IManipulativeObject[] RegisterGameObjectAsManipulative(GameObject[] gameObjects)
        {
            if (gameObjects == null)
            {
                throw new ManipulativeComponentServiceNullArrayException();
            }

            List<IManipulativeObject> manipulativeObjects = new List<IManipulativeObject>();

            // Results keep the input order, and an empty array gives an empty result. A null
            // element throws partway through, and the elements before it keep the components they
            // were given.
            for (int i = 0; i < gameObjects.Length; i++)
            {
                manipulativeObjects.Add(RegisterGameObjectAsManipulative(gameObjects[i]));
            }

            return manipulativeObjects.ToArray();
        }
    }
}
