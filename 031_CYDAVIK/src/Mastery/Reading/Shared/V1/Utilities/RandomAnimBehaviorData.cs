using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    /// <summary>
    /// For the animator state named AnimationStateName: after a set of MinIterations to MaxIterations
    /// loops of that state (both inclusive, drawn anew for each set), one of Parameters, picked at
    /// random, is sent to the animator.
    /// </summary>
    [CreateAssetMenu(fileName = "NewRandomAnimBehaviorData", menuName = "Example Studio/Reading/Create RandomAnimBehaviorData")]
    public class RandomAnimBehaviorData : ScriptableObject
    {
        public string AnimationStateName;
        public int MinIterations = 1;
        public int MaxIterations = 1;
        public RandomAnimParameter[] Parameters = new RandomAnimParameter[0];
    }
}
