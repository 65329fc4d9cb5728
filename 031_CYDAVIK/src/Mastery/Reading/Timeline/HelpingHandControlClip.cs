/*
 * Timeline clip asset for the helping-hand track, whose CreatePlayable builds a playable running a
 * fresh HelpingHandControlBehaviour with zero inputs. Its service and injector fields are filled
 * when HelpingHandTrack injects the asset.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Reading.Timeline
{


    public class HelpingHandControlClip : PlayableAsset, ITimelineClipAsset
    {
        [Inject]
        public IHelpingHandService _helpingHandService;

        [Inject]
        protected IInjector _injector;

        public override Playable CreatePlayable(PlayableGraph graph, UnityEngine.GameObject owner)
        {
            return ScriptPlayable<HelpingHandControlBehaviour>.Create(graph, 0);
        }

        public ClipCaps clipCaps { get; private set; }

    }
}
