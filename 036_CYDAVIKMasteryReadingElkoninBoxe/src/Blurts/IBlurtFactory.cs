/*
 * Contract for building blurt controllers from view data at spawn positions, one at a time or as
 * an array. Setup supplies the prefabs, the container, the materials map and a string blacklist.
 */
using UnityEngine;
using CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.ScriptableDictionaries;

namespace CYDAVIK.Mastery.Reading.ElkoninBoxes.SoundHound.Blurts
{
    internal interface IBlurtFactory
    {
        BlurtJumpCurve DefaultJumpCurve { get; set; }
        void Setup(GameObject[] prefabs, Transform containerTransform, MaterialDictionary materialsMap, string[] materialsBlacklist);
        IBlurtController Create(BlurtViewData viewData, Vector3 spawnPosition);
        IBlurtController[] CreateDistinctBlurts(BlurtViewData[] viewDatas, Vector3[] spawnPositions);
    }
}
