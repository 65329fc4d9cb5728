/*
 * Wraps a GameObject list and a TraceTracker list in serializable classes, so Unity can store them
 * as fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
  [System.Serializable]
  internal class ListGameObjects
  {
      /// <summary>
      /// Initialized inline, so a new instance starts with an empty list.
      /// </summary>
      public List<GameObject> List_GO = new List<GameObject>();
  }

  [System.Serializable]
  internal class ListTrackers
  {
      public List<TraceTracker> List_Trackers = new List<TraceTracker>();
  }
}
