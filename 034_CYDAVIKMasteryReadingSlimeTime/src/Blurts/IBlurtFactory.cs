/*
 * Blurt builder: Setup receives prefabs, a container transform, a material map and a blacklist;
 * CreateBlurts takes view data, a count, a name prefix and a per-round size.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;

namespace CYDAVIK.Mastery.Reading.SlimeTime.Blurts
{
    internal interface IBlurtFactory
    {
        BlurtJumpCurve DefaultJumpCurve { get; set; }

        void Setup(GameObject[] prefabs, Transform containerTransform, MaterialDictionary materialsMap, string[] materialsBlacklist);

        IBlurtController[] CreateBlurts(BlurtViewData blurtViewData, int count, string prefix, int blurtsPerRound);

        void Dispose();
    }
}
