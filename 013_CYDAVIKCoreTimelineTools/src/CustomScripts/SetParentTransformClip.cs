/*
 * Builds the runtime behaviour for a parenting clip, resolving the scene parent through the
 * graph's resolver, because an asset cannot hold a direct scene reference.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.Core.TimelineTools.CustomScripts
{
    [Serializable]

    public class SetParentTransformClip : PlayableAsset
    {
        public ExposedReference<Transform> ParentTransform;
        public bool ExecuteInEditMode;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            var playable = ScriptPlayable<SetParentTransformBehaviour>.Create(graph);

            var behaviour = playable.GetBehaviour();
            // Resolved once, when the graph is built.
            behaviour.ParentTransform = ParentTransform.Resolve(graph.GetResolver());
            behaviour.ExecuteInEditMode = ExecuteInEditMode;

            return playable;
        }
    }
}
