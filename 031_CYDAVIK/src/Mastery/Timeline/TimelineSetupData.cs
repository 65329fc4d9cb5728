using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    /// <summary>
    /// <para>* Setup Data - This is the data that can be used to create a Mastery Timeline</para> 
    /// <para>* Refresh Data - will examine the Timeline Asset and update the TrackInfoList and ReferenceList</para> 
    /// <para>* Smart Fill - Creates a LookupTable if it doesn't already exist, and populates the database with populated LookupReferences</para>
    /// </summary>
    [CreateAssetMenu(menuName = "Studio Example/Reading/Timeline/Timeline Setup Data")]
    public class TimelineSetupData : ScriptableObject
    {
        [SerializeField] bool _isVerbose = true;
        [SerializeField] private TimelineSetupLookupTable _lookupTable;
        [SerializeField] private TimelineAsset _timelineAsset;
        [SerializeField] private List<TimelineSetupReference> _trackInfoList;
        [SerializeField] private List<TimelineSetupReference> _referenceList;

        #region Packaged Information
        /// <summary>
        /// An object that links a String ID with a source of information
        /// </summary>
        public TimelineSetupLookupTable LookupTable { get => _lookupTable; }
        /// <summary>
        /// Timeline information that the will play when building a Timeline.
        /// </summary>
        public TimelineAsset TimelineAsset { get => _timelineAsset; }
        /// <summary>
        /// This stores any information that relates to specific timeline 'slots', such as a Transform, GameObject, or Animator
        /// </summary>
        public List<TimelineSetupReference> TrackInfoList { get => _trackInfoList; }
        /// <summary>
        /// Any Location data that has been found in the timeline. This includes Timeline Media such as sprites, particles, prefabs, AudioClips, etc..
        /// </summary>
        public List<TimelineSetupReference> ReferenceList { get => _referenceList; }

        #endregion

        #region Editory Functions
        /// <summary>
        /// Fills in all the LookupReference objects with a reference to the Lookup Table, or creates a new LookupReference
        /// </summary>
        public void SmartFill(bool appendLookup = false)
        {
            if (LookupTable != null)
            {
                foreach (TimelineSetupReference item in _trackInfoList)
                {
                    SmartFillSetupReference(item, appendLookup);
                }

                foreach (TimelineSetupReference item in _referenceList)
                {
                    SmartFillSetupReference(item, appendLookup);
                }
            }
        }

        /// <summary>
        /// Only fills entries that have a key and no usable lookup link yet; an existing link,
        /// including a mismatched one, is never overwritten.
        /// </summary>
        private void SmartFillSetupReference(TimelineSetupReference setupReference, bool appendLookup = false)
        {
            if (!string.IsNullOrEmpty(setupReference.Key) && setupReference.IsLookupKeyEmpty())
            {
                TimelineLookupReference lookupReference = LookupTable.GetByKey(setupReference.Key);


                // With appendLookup false an unknown key stays unlinked and is left for a later
                // fill.
                if (lookupReference == null)
                {//no key with this name in the lookup, 
                    if (appendLookup)
                    {
                        // The new lookup entry copies the setup reference's key and type, so later
                        // setup data with the same key and type will link to it.
                        TimelineLookupReference newLookupReference = new TimelineLookupReference(setupReference);
                        setupReference.LookupReference = newLookupReference;

                        //This line would create a Type Warning if the Timeline Asset was shared with other Timeline Setup Data Objects
                        //Solution: Create a Clone / or New Timeline Asset when Smart Filling.
                        LookupTable.Keys.Add(newLookupReference);
                    }
                    //else ignore
                }
                else if (lookupReference != null)
                {
                    //a key exists already that has the right name
                    if (setupReference.Type == lookupReference.Type)
                    {
                        //World of Sanity exists in the LookupTable as a sprite, and sprite in this AD, lets link them!
                        setupReference.LookupReference = lookupReference;
                    }
                    else if (_isVerbose)
                    {
                        //World of Sanity exists in the LookupTable as a prefab, and sprite in this AD.
                        Debug.LogWarning("Type Mismatch or " + setupReference.Key + " in LookupData: " +
                            setupReference.Key + " is type " + lookupReference.Type + " in the LookupTable, but is type " + setupReference.Type + " in this SetupData.");
                    }
                }
            }
        }

        /// <summary>
        /// Scans the Timeline Asset to refresh uptodate information
        /// <para>Will Re-assign objects, add new objects, but not swap keys/order (prevent mess of track/object mismatch) </para>
        /// </summary>
        public void RefreshData(bool isVerbose = true)
        {
            // Verbosity is switched for this refresh only and reset to true at the end, so callers
            // that pass false do not silence later calls.
            _isVerbose = isVerbose;
            //temporary lists to hold stuff we will add
            List<TimelineSetupReference> localTrackList = new List<TimelineSetupReference>();
            List<TimelineSetupReference> localReferenceList = new List<TimelineSetupReference>();

            //Decode Tracks and Clips in TimelineAsset
            foreach (TrackAsset trackAsset in _timelineAsset.GetRootTracks())
            {
                // Both lists are rebuilt from scratch from the asset first, so removal and
                // addition below compare against the asset's current state.
                DecodeTrack(trackAsset, ref localTrackList, ref localReferenceList);
            }

            #region TrackInfoList

            // Stale entries are removed before new ones are added, so a key whose type changed is
            // dropped and then re-added with the new type, losing its assigned object and lookup
            // link.
            RemoveStaleSetupReferences(ref _trackInfoList, ref localTrackList);

            //add any additional TrackInfo entries we found if they are missing.
            foreach (TimelineSetupReference item in localTrackList)
            {
                // Existing entries keep their position and assigned objects; only keys not already
                // present are appended at the end.
                AddSetupReferenceIfKeyUnique(item, ref _trackInfoList);
            }

            #endregion

            #region ReferenceList

            RemoveStaleSetupReferences(ref _referenceList, ref localReferenceList);

            //add any additional References we found if they are missing.
            foreach (TimelineSetupReference item in localReferenceList)
            {
                AddSetupReferenceIfKeyUnique(item, ref _referenceList);
            }

            #endregion

            _isVerbose = true;
        }

        /// <summary>
        /// Recursive - Calssifies a track based on type and adds them to a list of TimelineSetupReference 
        /// </summary>
        protected void DecodeTrack(TrackAsset trackAsset, ref List<TimelineSetupReference> localTrackList, ref List<TimelineSetupReference> localReferenceList)
        {
            foreach (var output in trackAsset.outputs)
            {
                // The track entry and clip scan run once per output; the key check below keeps
                // repeated outputs from producing duplicates.
                TimelineSetupReference setupReference = TimelineSetupReference.Create(trackAsset, _isVerbose);

                if (setupReference != null)
                {
                    AddSetupReferenceIfKeyUnique(setupReference, ref localTrackList);
                }

                foreach (TimelineClip clip in trackAsset.GetClips())
                {
                    // Only clips deriving from TimelineClipBase declare setup references; other
                    // clip assets add nothing.
                    if (clip.asset is TimelineClipBase tcb && tcb != null)
                    {
                        foreach (TimelineSetupReference timelineSetupReference in tcb.GetSetupReferences())
                        {
                            AddSetupReferenceIfKeyUnique(timelineSetupReference, ref localReferenceList);
                        }
                    }
                }
            }

            foreach (TrackAsset childTrack in trackAsset.GetChildTracks())
            {
                DecodeTrack(childTrack, ref localTrackList, ref localReferenceList);
            }
        }

        /// <summary>
        /// The first entry with a given key wins. A later entry with the same key but a different
        /// type is dropped with a warning, and empty or null keys are never added.
        /// </summary>
        private void AddSetupReferenceIfKeyUnique(TimelineSetupReference setupReference, ref List<TimelineSetupReference> list)
        {
            // Despite its name, true here means a matching key was found, that is, the item is a
            // duplicate.
            bool isUnique = false;
            foreach (TimelineSetupReference item in list)
            {
                if (setupReference.Key == item.Key)
                {
                    isUnique = true;
                    if (_isVerbose && setupReference.Type != item.Type)
                    {
                        Debug.LogWarning("Type Mismatch for " + setupReference.Key + " in clips: Cannot have duplicate Keys of different Types. Check timeline clips.");
                    }
                    break;
                }
            }

            if (!isUnique && !string.IsNullOrEmpty(setupReference.Key))
            {
                list.Add(setupReference);
            }
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift entries still to be visited.
        /// </summary>
        private void RemoveStaleSetupReferences(ref List<TimelineSetupReference> mainList, ref List<TimelineSetupReference> localList)
        {
            for (int i = mainList.Count - 1; i >= 0; i--)
            {
                bool isStale = true;
                bool dupeNameKey = false;
                foreach (TimelineSetupReference item in localList)
                {
                    // An entry stays only if the fresh scan has the same key and the same type.
                    if (mainList[i].Key == item.Key && mainList[i].Type == item.Type)
                    {
                        isStale = false;
                    }
                }

                if (!isStale)
                {
                    // Of several entries sharing a key, only the earliest survives; later ones are
                    // removed as duplicates.
                    for (int j = 0; j < i; j++)
                    {
                        if (mainList[i].Key == mainList[j].Key)
                        {
                            dupeNameKey = true;
                            break;
                        }
                    }
                }

                if (isStale || dupeNameKey)
                {
                    mainList.RemoveAt(i);
                }
            }
        }

        #endregion
    }
}
