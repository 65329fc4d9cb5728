/*
 * Keeps a serialized list of links between this object's timeline audio tracks and their bound
 * AudioSources, and routes those sources into AudioService mixer groups. Start waits each frame
 * until the injected service is initialized, refreshes the links through UpdateAudioTrackBindings,
 * then assigns each flagged link's source to its group. A refresh drops links to vanished tracks,
 * adds links for new tracks and resyncs the rest with the director's bindings. AudioSources are
 * destroyed only when they sit on this GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Zenject;

namespace CYDAVIK.AudioService.Timeline
{
    [RequireComponent(typeof(PlayableDirector))]
    public class TimelineAudioServiceLinker : MonoBehaviour, IDisposable
    {
        public List<AudioTrackMixerLink> TrackMixerLinks => _trackMixerLinks;
        public bool IsMissingPlayableDirector { get; private set; }

        [SerializeField]
        private List<AudioTrackMixerLink> _trackMixerLinks = new List<AudioTrackMixerLink>();
        
        private AudioService _audioService;
        private PlayableDirector _playableDirector;

        /// <summary>
        /// If Zenject never calls this, _audioService stays null and Start only logs an error.
        /// </summary>
        [Inject]
        private void InjectThings(AudioService audioService)
        {
            _audioService = audioService;
        }

        private async void Start()
        {
            if (_audioService != null)
            {
                // There is no timeout, so Start keeps yielding for as long as IsInitialized stays
                // false.
                while (!_audioService.IsInitialized)
                {
                    await UniTask.Yield();
                }
                // Refreshing first means AudioSources newly added for unbound tracks are included
                // in the mixer assignment below.
                UpdateAudioTrackBindings();
                
                // Assign all audio sources to their respective mixer groups
                foreach (AudioTrackMixerLink audioTrackMixerLink in _trackMixerLinks)
                {
                    // A refresh nulls the AudioSource of links with this flag off, so only flagged
                    // links reach the service.
                    if (audioTrackMixerLink.ToAssignToMixerGroupAtRuntime)
                    {
                        _audioService.AssignAudioSourceToMixerGroup(audioTrackMixerLink.AudioSource,
                            audioTrackMixerLink.MixerGroupName);
                    }
                }
            }
            else
            {
                Debug.LogError("TimelineAudioServiceLinker failed: No AudioService bound. Make sure you inject the AudioService into the TimelineAudioServiceLinker component on " + gameObject.name);
            }
        }
        
        public void UpdateAudioTrackBindings()
        {
            _playableDirector = GetComponent<PlayableDirector>();
            // When the asset is not a TimelineAsset, every link is disposed and
            // IsMissingPlayableDirector becomes true.
            if (_playableDirector?.playableAsset is TimelineAsset timelineAsset)
            {
                // Get all valid tracks from the timeline using LINQ
                var tracks = timelineAsset.GetOutputTracks()
                    .ToList()
                    .Where(IsValidTrack)
                    .ToList();

                // Clean up expired tracks
                RemoveExpiredTracks(tracks);

                // Update existing links and create new ones
                foreach (var track in tracks)
                {
                    var existingLink = GetExistingLink(track);
                    if (existingLink == null)
                    {
                        CreateNewLink(track);
                    }
                    else
                    {
                        UpdateExistingLink(existingLink);
                    }
                }

                IsMissingPlayableDirector = false;
            }
            else
            {
                Dispose();
                IsMissingPlayableDirector = true;
            }
        }

        // Helper methods for better readability and SRP
        private bool IsValidTrack(TrackAsset track) => 
            track.GetType() == typeof(AudioTrack) || track.GetType().IsSubclassOf(typeof(AudioTrack));

        /// <summary>
        /// Walks backwards so RemoveAt never shifts entries not yet visited; with links for A, B
        /// and C and only A still in the timeline, C and then B are removed.
        /// </summary>
        private void RemoveExpiredTracks(List<TrackAsset> tracks)
        {
            for (int i = _trackMixerLinks.Count - 1; i >= 0; i--)
            {
                if (!tracks.Contains(_trackMixerLinks[i].Track))
                {
                    DeleteAudioSourceIfOnThisGameObject(_trackMixerLinks[i].AudioSource);
                    _trackMixerLinks.RemoveAt(i);
                }
            }
        }

        private AudioTrackMixerLink GetExistingLink(TrackAsset track)
        {
            foreach (var link in _trackMixerLinks)
            {
                if (link.Track == track)
                    return link;
            }
            return null;
        }

        private void CreateNewLink(TrackAsset track)
        {
            // An existing AudioSource binding is reused; a missing or non-AudioSource binding is
            // replaced by a new component on this GameObject.
            AudioSource audioSource = _playableDirector.GetGenericBinding(track) as AudioSource;
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
                _playableDirector.SetGenericBinding(track, audioSource);
            }
            // New links default to AmbientSFX with runtime assignment on.
            var audioTrackLink = new AudioTrackMixerLink(track, audioSource, MixerGroupNames.AmbientSFX);
            _trackMixerLinks.Add(audioTrackLink);
        }

        private void UpdateExistingLink(AudioTrackMixerLink link)
        {
            if (link.ToAssignToMixerGroupAtRuntime)
            {
                var audioSource = _playableDirector.GetGenericBinding(link.Track) as AudioSource;
                // When the director now binds a different source, the old one is destroyed only if
                // it is on this GameObject, and the link adopts the new binding, which may be
                // null.
                if (audioSource != link.AudioSource)
                {
                    DeleteAudioSourceIfOnThisGameObject(link.AudioSource);
                    link.AudioSource = audioSource;
                }
                
                // A null binding gets a fresh AudioSource, so a flagged link always leaves here
                // bound.
                if (link.AudioSource == null)
                {
                    AudioSource newAudioSource = gameObject.AddComponent<AudioSource>();
                    link.AudioSource = newAudioSource;
                    _playableDirector.SetGenericBinding(link.Track, newAudioSource);
                }
            }
            else if (link.AudioSource != null)
            {
                // With runtime assignment off, the link holds no AudioSource, while the director's
                // binding stays as it is.
                DeleteAudioSourceIfOnThisGameObject(link.AudioSource);
                link.AudioSource = null;
            }
        }

        private void DeleteAudioSourceIfOnThisGameObject(AudioSource audioSource)
        {
            if (audioSource != null && audioSource.gameObject == gameObject)
            {
                // DestroyImmediate removes the component at once instead of at frame end.
                DestroyImmediate(audioSource);
            }
        }

        /// <summary>
        /// Dispose leaves the director's track bindings untouched.
        /// </summary>
        public void Dispose()
        {
            foreach (var trackLink in _trackMixerLinks)
            {
                DeleteAudioSourceIfOnThisGameObject(trackLink.AudioSource);
            }
            _trackMixerLinks.Clear();
            
        }
    }
}
