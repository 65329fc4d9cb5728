/*
 * Timeline clip that, when its playable is created, injects dependencies into its single behaviour
 * instance, resolves the Position transform through the graph's resolver, and builds a zero-input
 * playable from that behaviour.
 */
using CYDAVIK.Mastery.Reading.Timeline;
using UnityEngine;
using UnityEngine.Playables;

public class HelpingHandTapClip : HelpingHandControlClip
{
	HelpingHandControlBehaviour helpingHandControlBehaviour = new HelpingHandControlBehaviour ();
	public ExposedReference<Transform> Position;
	
	public override Playable CreatePlayable (PlayableGraph graph, GameObject owner)
	{
		_injector.Inject (helpingHandControlBehaviour);
		IExposedPropertyTable resolver = graph.GetResolver();
		
		helpingHandControlBehaviour.position = Position.Resolve(resolver);
		
		return ScriptPlayable<HelpingHandControlBehaviour>.Create(graph, helpingHandControlBehaviour, 0);
	}
}
