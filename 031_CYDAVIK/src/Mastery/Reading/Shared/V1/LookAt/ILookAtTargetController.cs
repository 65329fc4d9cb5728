/*
 * Controller pairing a look-at model and view; Init gives it the object's transform, and Update
 * advances it by a supplied delta time.
 */
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    public interface ILookAtTargetController : IController<ILookAtTargetModel, ILookAtTargetView>
    {
        void Init(Transform objectTransform);
        bool IsEnabled { get; set; }
        Transform TargetTransform { get; set; }
        GameObject Source { get; set; }
        void Update(float deltaTime);
    }
}
