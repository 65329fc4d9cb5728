/*
 * Bone data: its state, its shadow view data and a StateChanged event typed by
 * BoneStateChangedHandler.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Shadows;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Bones
{
    internal interface IBoneModel
    {
        BoneState State { get; set; }
        ShadowViewData ShadowViewData { get; set; }
        event BoneStateChangedHandler StateChanged;
    }
}
