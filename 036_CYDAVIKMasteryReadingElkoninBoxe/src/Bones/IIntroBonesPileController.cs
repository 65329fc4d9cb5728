/*
 * Contract for the intro bone pile. Setup takes a transform and IntroBonesPileData. The pile
 * controller attaches a pile object and a blurt, hands out spawn and return transforms for bones,
 * updates a remaining count and plays an animation that returns a promise.
 */
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal interface IIntroBonesPileController
    {
        Transform BonesPileAttachTransform { get; }
        Transform BlurtAttachTransform { get; }
        void Setup(Transform transform, IntroBonesPileData data);
        void AttachBonesPile(GameObject bonesPileGo);
        Transform GetNextAvailableSpawnPosition();
        void UpdateBonesRemainingCount();
        Transform GetNextAvailableReturnPosition();
        Transform GetReturnPositionForBone(IBoneController bone);
        void AttachBoneToSpawnPosition(IBoneController bone);
        void AttachBlurt(IBlurtController blurt);
        IPromise PlayAnimation();
    }
}
