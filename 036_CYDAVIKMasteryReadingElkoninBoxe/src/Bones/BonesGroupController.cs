/*
 * Groups bone controllers, re-raises any bone's Dragged event as its own, and applies draggable,
 * kinematic and state changes to all bones at once. SetBones must be called first. It subscribes
 * to each bone and records the first bone's current position as DefaultPosition, so an empty array
 * throws IndexOutOfRangeException.
 */
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal class BonesGroupController : IBonesGroupController
    {
        private IBoneController[] _bones;

        public event DraggableEventHandler Dragged;

        public UnityEngine.Vector3 DefaultPosition { get; private set; }

        public BonesGroupController()
        {
            Dragged = (e, m) => { };
        }

        public void SetBones(IBoneController[] bones)
        {
            _bones = bones;
            SetupBoneCallbackListeners();
            // A snapshot taken at SetBones time; it does not follow the bone afterwards.
            DefaultPosition = _bones[0].Position;
        }

        public IBoneController GetRandomIdleBone()
        {
            // Attempt to return a Idle bone
            return _bones.RandomElementWhich(IsBoneIdle);
        }

        public IBoneController GetTopIdleBone()
        {
            // The scan runs from the last bone down: with states Idle, Idle, Consumed it returns
            // index 1. If no bone is idle, it falls back to index 0 even though that bone is not
            // idle.
            for (var i = _bones.Length - 1; i >= 0; i--)
                if (IsBoneIdle(_bones[i]))
                    return _bones[i];

            return _bones[0];
        }

        static bool IsBoneIdle(IBoneController bone) => bone.State == BoneState.Idle;

        private void SetupBoneCallbackListeners()
        {
            foreach (var bone in _bones)
                bone.Dragged += OnBoneDragged;
        }

        /// <summary>
        /// The sender passed on is the bone that raised the event, not this group.
        /// </summary>
        void OnBoneDragged(object sender, DraggableEventArgs args) => Dragged(sender, args);

        public void SetAllDraggablesEnabled(bool toEnable)
        {
            // Consumed bones are skipped, so their draggable setting is left as it was.
            foreach (var bone in _bones)
                if (bone.State != BoneState.Consumed)
                    bone.IsDraggableEnabled = toEnable;
        }

        public void SetAllKinematic(bool isKinematic)
        {
            foreach (var bone in _bones)
                if (bone.State != BoneState.Consumed)
                    bone.IsKinematic = isKinematic;
        }

        public void SetAllStates(BoneState state)
        {
            // Unlike the two methods above, this also changes consumed bones.
            foreach (var bone in _bones)
                bone.State = state;
        }
    }
}
