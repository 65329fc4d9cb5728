/*
 * Contract for the scene-side bone: GameObject, transform, kinematic flag and shadow. Its material
 * and motion calls mirror IBoneController's JumpToTarget, MoveAlongPath and CancelAllMoves, taking
 * the same arguments.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal interface IBoneView : IView<IBoneModel>
    {
        #region Properties
        GameObject GameObject { get; }
        Transform Transform { get; }
        bool IsKinematic { set; get; }
        IShadowController Shadow { get; set; }
        #endregion

        #region Public

        void SetMaterial(Material material);
        IPromise JumpToTarget(Vector3 target, float jumpStrength, float jumpDuration);
        IPromise MoveAlongPath(Vector3[] wayPoints, float moveDuration);
        void CancelAllMoves();
        #endregion
    }
}
