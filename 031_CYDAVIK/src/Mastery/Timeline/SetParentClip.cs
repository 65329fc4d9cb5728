/*
 * Clip asset that resolves the parent and child transform references and copies its reparenting
 * flags into a new SetParentBehaviour.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Mastery.Timeline
{
    public class SetParentClip : TimelineClipBase
    {
        [SerializeField]
        private TimelineSetupReference_Transform _parentReference;

        [SerializeField]
        private TimelineSetupReference_Transform _childReference;

        /// <summary>
        /// By default the local position and rotation are zeroed after reparenting, while scale is
        /// left as it is and a parent is kept.
        /// </summary>
        [SerializeField]
        private bool _zeroPosition = true;

        [SerializeField]
        private bool _zeroRotation = true;

        [SerializeField]
        private bool _oneScale;

        [SerializeField]
        private bool _noParent;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<SetParentBehaviour>.Create(graph, 0);
            var setParent = playable.GetBehaviour();

            setParent.NoParent = _noParent;

            // The parent reference is resolved only when a parent will be used; with _noParent
            // set, Parent stays null.
            if (!setParent.NoParent)
            {
                setParent.Parent = _parentReference.Transform(true);
            }

            setParent.Child = _childReference.Transform(false);

            setParent.ZeroPosition = _zeroPosition;
            setParent.ZeroRotation = _zeroRotation;
            setParent.OneScale = _oneScale;
            
            return playable;
        }
    }
}
