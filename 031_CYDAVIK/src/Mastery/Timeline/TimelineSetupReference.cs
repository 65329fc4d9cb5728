using System;
using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public partial class TimelineSetupReference
    {
        [SerializeField]
        protected string _key = null;
        [SerializeField]
        protected TimelineReferenceType _type;
        [SerializeField, HideInInspector]
        protected TimelineLookupReference _lookupReference;
        [SerializeField, HideInInspector]
        protected UnityEngine.Object _object;
        protected bool _isTypeLocked = false;

        protected TimelineSetupReference()
        {

        }
        /// <summary>
        /// Only used by Create, so a plain reference built from a track never has a locked type.
        /// </summary>
        private TimelineSetupReference(string key, TimelineReferenceType type)
        {
            _key = key;
            _type = type;
        }

        /// <summary>
        /// The track's name becomes the key; returns null for track types that have no reference
        /// type.
        /// </summary>
        public static TimelineSetupReference Create(TrackAsset trackAsset, bool isVerbose = true)
        {
            string key = trackAsset.name;
            TimelineReferenceType? referenceType = trackAsset.GetTimelineReferenceType(isVerbose);
            if (referenceType == null)
            {
                return null;
            }
            else
            {
                return new TimelineSetupReference(key, (TimelineReferenceType)referenceType);
            }
        }

        /// <summary>
        /// The identifying keyword for this report
        /// </summary>
        public string Key { get => _key; set => _key = value; }
        /// <summary>
        /// Setting the type is ignored with a warning once locked; the typed subclasses lock it in
        /// their constructors.
        /// </summary>
        public virtual TimelineReferenceType Type
        {
            get => _type;
            set
            {
                if (!_isTypeLocked)
                {
                    _type = value;
                }
                else
                {
                    Debug.LogWarning("Type is locked and cannot be set.");
                }
            }
        }
        /// <summary>
        /// An optional helper reference. A reference to a LookupTable source for a reference, such as a 'footsteps' key in the LookupTable.
        /// </summary>
        public TimelineLookupReference LookupReference { get => _lookupReference; set => _lookupReference = value; }

        /// <summary>
        /// The object to use. Must match the type.
        /// </summary>
        public UnityEngine.Object Object { get => _object; set => _object = value; }
        public bool IsTypeLocked { get => _isTypeLocked; }

        /// <summary>
        /// Treats a missing link, an empty key and the "None" placeholder all as no lookup
        /// assigned.
        /// </summary>
        public bool IsLookupKeyEmpty()
        {
            return LookupReference == null || string.IsNullOrEmpty(LookupReference.Key) || LookupReference.Key == "None";
        }

        /// <summary>
        /// The resolved object as T; logs an error when it is missing and null is not allowed.
        /// </summary>
        protected T GetObject<T>(bool isNullAllowed) where T : UnityEngine.Object
        {
            T obj = _object as T;
            if (obj == null && !isNullAllowed)
            {
                Debug.LogError(string.Concat("Missing ", typeof(T).Name, " reference for key ", _key));
            }
            return obj;
        }
    }
}
