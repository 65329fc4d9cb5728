/*
 * Contract for a factory that is set up with prefabs, a container transform and material options,
 * creates a count of dome blurt controllers, and has a Dispose step.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Blurts
{
    internal interface IBlurtFactory
    {
        BlurtJumpCurve DefaultJumpCurve { get; set; }
        
        void Setup(GameObject[] prefabs, Transform containerTransform, MaterialDictionary materialsMap, string[] materialsBlacklist);
        
        IBlurtController[] CreateDomeBlurts(BlurtViewData blurtViewData, int count, string prefix);
        
        void Dispose();
    }
}
