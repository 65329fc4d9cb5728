/*
 * Base for timeline clips whose TimelineSetupReference fields are discovered by reflection.
 * GetSetupReferences collects those fields, and Setup first stores the decoder and then fills each
 * field from the resolved references by matching Key and Type. The decoder must be assigned before
 * the references resolve, because each match calls Decoder.GetObject.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using System.Collections.Generic;

namespace CYDAVIK.Mastery.Timeline
{
    //  ITimelineClipAsset Implementation
    public abstract class TimelineClipBase : PlayableAsset, ITimelineClipAsset
    {
        #region Member Variables
        /// <summary>
        /// Set by Setup. SetReferences uses it to turn each lookup reference into an object.
        /// </summary>
        protected ITimelineSetupDecoder Decoder;
        #endregion


        #region ITimelineClipAsset Implementation
        /// <summary>
        /// Starts at the enum's zero value until it is assigned.
        /// </summary>
        public ClipCaps clipCaps { get; set; }
        #endregion


        #region Functions...
        public void Setup(ITimelineSetupDecoder decoder, List<TimelineSetupReference> references)
        {
            Decoder = decoder;
            SetReferences(references);
        }

        public List<TimelineSetupReference> GetSetupReferences()
        {
            List<TimelineSetupReference> returnReferences = new List<TimelineSetupReference>();

            // GetFields on the runtime type returns the type's own fields plus inherited public
            // and protected ones. Private fields declared in base classes are not included.
            FieldInfo[] fields = GetType().GetFields(BindingFlags.Instance |
                                                     BindingFlags.NonPublic |
                                                     BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                if (typeof(TimelineSetupReference).IsAssignableFrom(field.FieldType))
                {
                    // A field that holds null adds a null entry to the list.
                    returnReferences.Add(field.GetValue(this) as TimelineSetupReference);
                }
            }

            return returnReferences;
        }
        private void SetReferences(List<TimelineSetupReference> references)
        {
            FieldInfo[] fields = GetType().GetFields(BindingFlags.NonPublic |
                                                     BindingFlags.Instance |
                                                     BindingFlags.Public);

            foreach (FieldInfo field in fields)
            {
                //  If the field is a TimelineSetupReference,
                //  then find the resolved object for the reference id...
                if (typeof(TimelineSetupReference).IsAssignableFrom(field.FieldType))
                {
                    // Each matching field must hold an instance, because its Key is read next.
                    TimelineSetupReference reference = field.GetValue(this) as TimelineSetupReference;

                    foreach (TimelineSetupReference resolvedReference in references)
                    {
                        //  Match the key strings...
                        if (resolvedReference.Key == reference.Key)
                        {
                            if (resolvedReference.Type == reference.Type)
                            {
                                reference.LookupReference = resolvedReference.LookupReference;
                                reference.Object = Decoder.GetObject(reference.LookupReference);
                            }
                            else
                            {
                                // On a type mismatch the field keeps its previous lookup and
                                // object, and only a warning is logged.
                                Debug.LogWarning(string.Concat("Type Mismatch for ",
                                                               resolvedReference.Key,
                                                               " in clips: Missing reference for type ",
                                                               reference.Type.ToString()));
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
