/*
 * Timeline clip asset whose inspector settings are copied into a fresh GameObjectControlBehaviour
 * each time the graph builds its playable.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
    [Serializable]
    public class GameObjectControlClip : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// With the defaults (_doSetActive true, _active false), a new clip deactivates the bound
        /// object.
        /// </summary>
        [SerializeField]
        private bool _doSetActive = true;

        [SerializeField]
        private bool _active;

        [SerializeField]
        private bool _doSetLayer;

        [SerializeField]
        private LayerMask _layer;
        
        public bool DoSetActive { get { return _doSetActive; } set { _doSetActive = value; } }
        public bool Active      { get { return _active;      } set { _active      = value; } }
        public ClipCaps clipCaps { get; private set; }

        

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            // No inputs are needed because the behaviour only reads the track binding in
            // ProcessFrame.
            var playable = ScriptPlayable<GameObjectControlBehaviour>.Create(graph, 0);
            var behaviour = playable.GetBehaviour();

            behaviour.DoSetActive = _doSetActive;
            behaviour.Active      = _active;

            return playable;
        }
    }
}
