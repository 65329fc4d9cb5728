/*
 * Contract for building bones from one prefab, shadow data and material under a container. The
 * array overload takes a spawn delay and returns a promise of all the created controllers.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal interface IBoneFactory
    {
        void Setup(GameObject prefab, Transform containerTransform, ShadowViewData shadowViewData, Material material);
        IBoneController Create(Vector3 spawnLocation, Quaternion spawnRotation);
        IPromise<IBoneController[]> Create(Vector3[] spawnLocations, Quaternion[] spawnRotations, float spawnDelay);
    }
}
