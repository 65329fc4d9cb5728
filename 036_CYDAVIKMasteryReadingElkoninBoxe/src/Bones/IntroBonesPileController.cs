/*
 * Runs the intro bones pile. Setup uses paths from IntroBonesPileData to find the animator and the
 * attach points. AttachBonesPile parents a pile and collects its bone spawn positions. Bones
 * reserve spawn positions in order, and return positions come either from each bone's recorded
 * slot or from the count of bones remaining. PlayAnimation fires one trigger on both the pile and
 * the attached Blurt, then marks the Blurt Finished once the wait promise resolves. The expected
 * order is Setup, then AttachBonesPile and AttachBlurt, then PlayAnimation.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using IPromise = CYDAVIK.Promises.V1.Interfaces.IPromise;
using Promise = CYDAVIK.Promises.V1.Core.Promise;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class IntroBonesPileController : IIntroBonesPileController
    {
        public Transform BonesPileAttachTransform { get; private set; }
        public Transform BlurtAttachTransform { get; private set; }

        IntroBonesPileData _data;

        [Inject] IWaitPromiseService _waitPromiseService;

        Animator _rootAnimator;

        Transform[] _boneSpawnPositions;
        Dictionary<IBoneController, Transform> _boneSpawnPositionsByBone;

        /// <summary>
        /// Advanced only by AttachBoneToSpawnPosition; GetNextAvailableSpawnPosition reads it
        /// without reserving.
        /// </summary>
        int _nextAvailableBoneSpawnPositionIndex;
        IBlurtController _introBlurt;

        /// <summary>
        /// Starts at the number of spawn positions and drops by one on each
        /// UpdateBonesRemainingCount call.
        /// </summary>
        int _bonesRemainingCount;

        public void Setup(Transform transform, IntroBonesPileData data)
        {
            _data = data;

            _rootAnimator = transform.GetComponent<Animator>();

            BlurtAttachTransform = transform.GetChild(_data.BlurtAttachPath, true);
            BonesPileAttachTransform = transform.GetChild(_data.BonePileAttachPath, true);
        }

        public void AttachBonesPile(GameObject bonesPileGo)
        {
            var bonesPileTransform = bonesPileGo.transform;
            bonesPileTransform.SetParent(BonesPileAttachTransform, false);

            var bonesSpawnPositionsParent = bonesPileTransform.GetChild(_data.BonesSpawnPositionsParentPath, true);
            _boneSpawnPositions = bonesSpawnPositionsParent.GetChildren();

            // Recreated for each pile, so slots recorded for a previous pile are discarded.
            _boneSpawnPositionsByBone = new Dictionary<IBoneController, Transform>();

            _nextAvailableBoneSpawnPositionIndex = 0;
            _bonesRemainingCount = _boneSpawnPositions.Length;
        }

        /// <summary>
        /// Once every position is reserved, the index equals the array length and this indexing
        /// throws.
        /// </summary>
        public Transform GetNextAvailableSpawnPosition() =>
            _boneSpawnPositions[_nextAvailableBoneSpawnPositionIndex];

        public void UpdateBonesRemainingCount() => _bonesRemainingCount--;

        public Transform GetNextAvailableReturnPosition() =>
            _boneSpawnPositions[_bonesRemainingCount - 1];

        public Transform GetReturnPositionForBone(IBoneController bone) =>
            _boneSpawnPositionsByBone.TryGetValue(bone, out var returnPosition)
                ? returnPosition
                : GetNextAvailableReturnPosition();

        public void AttachBoneToSpawnPosition(IBoneController bone)
        {
            // Attach the bone to the spawn point group
            var reservingSpawnPosition = _boneSpawnPositions[_nextAvailableBoneSpawnPositionIndex];

            // Re-attaching the same bone overwrites its recorded slot and reserves one more
            // position.
            _boneSpawnPositionsByBone[bone] = reservingSpawnPosition;
            bone.SetParent(reservingSpawnPosition);

            _nextAvailableBoneSpawnPositionIndex++;
        }

        public void AttachBlurt(IBlurtController blurt)
        {
            blurt.SetParent(BlurtAttachTransform);
            _introBlurt = blurt;
        }

        public IPromise PlayAnimation()
        {
            // The same trigger goes to both animators so the pile and the Blurt start their
            // animations together.
            _rootAnimator.SetTrigger(_data.AnimationTrigger);
            _introBlurt.SetAnimatorTrigger(_data.AnimationTrigger);

            return _waitPromiseService.Run(6.4f, "soundhound.coroutines").Chain(() =>
            {
                // Assigned through the state property, so the Blurt's StateChanged subscribers are
                // notified.
                _introBlurt.State = BlurtState.Finished;

                return Promise.Resolved();
            });
        }
    }
}
