/*
 * Declares goal boxes: a single box with bounds, root position and snap pose, and a group
 * controller that holds the boxes in a settable array. The group places and removes blurts by
 * index and plays VFX by GoalBoxVfxType. Each type's effect is registered as a GameObject with
 * SetVfx and played for an array of indices, returning a promise.
 */
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.SpruceMVC.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.GoalBoxes
{
    internal enum GoalBoxVfxType
    {
        Pulse,
        Burst
    }
    
    internal interface IGoalBoxModel
    {
        GoalBoxViewData ViewData { get; }
    }
    
    internal interface IGoalBoxView : IView<IGoalBoxModel>
    {
        Bounds Bounds { get; }
        Transform Transform { get; }
        Vector3 RootPosition { get; }
        Vector3 SnapPosition { get; }
        Quaternion SnapRotation { get; }
    }
    
    internal interface IGoalBoxController : IController<IGoalBoxModel, IGoalBoxView>
    {
        Bounds Bounds { get; }
        Transform Transform { get; }
        Vector3 RootPosition { get; }
        Vector3 SnapPosition { get; }
        Quaternion SnapRotation { get; }
        /// <summary>
        /// Unlike the group's TryPlaceBlurtAtGoal, it takes no index or jump strength and gives
        /// back no promise.
        /// </summary>
        bool TryPlaceBlurt(IBlurtController blurt, out IBlurtController blurtToRemove, bool forceRemove = false);
        IBlurtController TryRemoveBlurt();
        /// <summary>
        /// Returns a bool paired with the blurt instead of using an out parameter.
        /// </summary>
        KeyValuePair<bool, IBlurtController> IsBlurtContained();
    }

    internal interface IGoalBoxGroupController
    {
        IGoalBoxController[] Goals { get; set; }
        void Setup(Gameplay.SFX.SFXKeys sfxKeys);
        IBlurtController[] GetBlurtPlacedStates();
        bool TryPlaceBlurtAtGoal(IBlurtController blurt, int index, float jumpStrength, out IBlurtController blurtToRemove, out IPromise lerpPromise, bool forceRemove = false);
        bool RemoveBlurtFromAnyGoal(IBlurtController blurt);
        void SetVfx(GoalBoxVfxType type, GameObject vfxGo);
        IPromise PlayVfx(int[] goalIndices, GoalBoxVfxType type);
        void StopAllVfx();
        void StopVfx(GoalBoxVfxType vfxType);
    }
}
