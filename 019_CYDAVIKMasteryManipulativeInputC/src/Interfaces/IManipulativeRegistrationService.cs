/*
 * Entry point for making GameObjects manipulative: each call returns the IManipulativeObject on
 * each given GameObject, attaching one if it is missing.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces
{
    public interface IManipulativeRegistrationService
    {
        IManipulativeObject[] RegisterGameObjectAsManipulative(GameObject[] gameObjects);
        IManipulativeObject RegisterGameObjectAsManipulative(GameObject gameObject);
    }
}
