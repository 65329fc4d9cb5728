/*
 * Setup takes a default model; Create builds a controller for an owner object, with or without a
 * model of its own.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.LookAt
{
    public interface ILookAtTargetFactory
    {
        void Setup(ILookAtTargetModel defaultModel);
        ILookAtTargetController Create(GameObject owner);
        ILookAtTargetController Create(GameObject owner, ILookAtTargetModel model);
    }
}
