/*
 * Contract for a set of bones handled together. SetBones supplies the set, group-wide setters
 * change draggability, the kinematic flag and the state for all bones, and two lookups return an
 * idle bone, one at random and one from the top.
 */
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal interface IBonesGroupController
    {
        #region Properties
        Vector3 DefaultPosition { get; }
        #endregion

        #region Events
        event DraggableEventHandler Dragged;
        #endregion

        #region Public
        void SetBones(IBoneController[] bones);
        IBoneController GetRandomIdleBone();
        IBoneController GetTopIdleBone();
        void SetAllDraggablesEnabled(bool toEnable);
        void SetAllKinematic(bool isKinematic);
        void SetAllStates(BoneState state);
        #endregion
    }
}
