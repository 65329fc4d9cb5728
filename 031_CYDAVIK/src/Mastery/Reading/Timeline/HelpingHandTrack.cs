/*
 * Timeline track that accepts helping-hand clips; when it builds a clip's playable it finds a
 * Context in the scene, binds IInjector there and injects the clip asset before the base track
 * creates the playable.
 */
using UnityEngine.Timeline;
using System;
using UnityEngine.Playables;
using UnityEngine;
using Object = System.Object;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.Timeline
{
    [TrackColor(0.06666667f, 0.47058824f, 0.8f)]
    [TrackClipType(typeof(HelpingHandControlClip))]
    public class HelpingHandTrack : TrackAsset
    {

        public Context _context;

        protected override Playable CreatePlayable(PlayableGraph graph, GameObject gameObject, TimelineClip clip)
        {
             _context = FindObjectOfType<Context>();
            Debug.Log(_context);
            _context.Container.Bind<IInjector>().To<Injector>().AsSingleton();
            // This fills the clip asset's injected fields before its playable is made.
            _context.Container.Injector.Inject(clip.asset);
            return base.CreatePlayable(graph, gameObject, clip);
        }
    }
}
