/*
 * Timeline clip asset that holds a serialized list of Animator parameter assignments and creates
 * the AnimatorControlBehaviour playable that applies them. CreatePlayable passes the list
 * reference itself rather than a copy, so the behaviour sees the asset's live list. Each
 * AnimatorParameterData stores a bool, a float and an int value, but only the one that matches its
 * ParameterType is read, and Trigger reads none of them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]
    public class AnimatorControlClip : PlayableAsset, ITimelineClipAsset
    {
        #region Public Data
        /// <summary>
        /// Parameter types represent Animator methods
        /// </summary>
        public enum AnimatorParameterType
        {
            Bool,
            Float,
            Int,
            Trigger
        }
        #endregion
        
        #region Inspector Members
        [SerializeField]
        private List<AnimatorParameterData> _parameterList = new List<AnimatorParameterData>();
        #endregion

        #region ITimelineClipAsset implementation

        /// <inheritdoc/>
        public ClipCaps clipCaps { get; private set; }

        /// <inheritdoc/>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var handle = ScriptPlayable<AnimatorControlBehaviour>.Create(graph);
            // The behaviour and this asset share the same list object from this point on.
            handle.GetBehaviour().ParameterData = _parameterList;
            return handle;
        }
        #endregion

        /// <summary>
        /// Serializable so Unity stores each entry inline in the clip's list and shows its fields
        /// in the inspector.
        /// </summary>
        [Serializable]
        public class AnimatorParameterData
        {
            [SerializeField]
            private string _parameterName;
            [SerializeField]
            private AnimatorParameterType parameterType;

            [Space]
            [SerializeField]
            private bool _boolValue;
            [SerializeField]
            private float _floatValue;
            [SerializeField]
            private int _intValue;

            public AnimatorParameterType ParameterType => parameterType;
            public string ParameterName => _parameterName;
            public bool BoolValue => _boolValue;
            public float FloatValue => _floatValue;
            public int IntValue => _intValue;
        }
    }
}
