// Stand-in for Unity's API-updater attribute (UnityEngine.Scripting.APIUpdating), a mark with no behaviour.
using System;

namespace UnityEngine.Scripting.APIUpdating
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class MovedFromAttribute : Attribute
    {
        public MovedFromAttribute(string sourceNamespace)
        {
        }
    }
}
