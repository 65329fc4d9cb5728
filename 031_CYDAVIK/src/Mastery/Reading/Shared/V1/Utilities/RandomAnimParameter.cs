using System;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Utilities
{
    /// <summary>
    /// Animator parameters one random animation sets; an empty name skips that parameter type.
    /// </summary>
    [Serializable]
    public class RandomAnimParameter
    {
        public string FloatName;
        public float FloatValue;
        public string IntName;
        public int IntValue;
        public string BoolName;
        public bool BoolValue;
        public string TriggerName;
    }
}
