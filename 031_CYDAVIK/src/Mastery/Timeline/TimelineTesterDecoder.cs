/*
 * Placeholder decoder component in which both members only log an error, and GetObject returns
 * null for every lookup key. GetObject is virtual, so a subclass can return real objects.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class TimelineTesterDecoder : MonoBehaviour, ITimelineSetupDecoder
    {
        public virtual Object GetObject(TimelineLookupReference lookupReference)
        {
            Debug.LogError("Decoder key was not found: " + lookupReference.Key);
            return null;
        }
        
        public void SetTimelineKey(string timelineKey)
        {

            Debug.LogError("Set the timeline key");
        }
    }
}
