/*
 * Builds timeline players from a keyed map of setup data and applies per-call metadata to each new
 * player's director. It keeps every created player listed under its key for later pause, resume
 * and skip calls, and Setup must run first so the map and root transform exist. Each create or
 * play call sets the key on the shared decoder and asks the factory for a player. It then unmutes
 * all tracks, applies the mutes and audio clip replacements from the metadata, and registers the
 * player. Pausing records only the players that were playing, and resuming restarts exactly that
 * recorded set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Mastery.Timeline;
using UnityEngine.Timeline;

namespace CYDAVIK.Mastery.Timeline
{
	/// <summary>
	/// Entries leave the active lists only when PauseTimelines finds a player that is null or has
	/// no director.
	/// </summary>
	public class TimelineManager : ITimelineManager {
	
		/// <summary>
		/// Injected. It is called with the setup data, root transform, decoder, metadata and
		/// destroy flag to produce each player.
		/// </summary>
		[Inject] private ITimelineCreatorFactory _timelineCreatorFactory;
		/// <summary>
		/// Injected and shared by all calls. Its key is set just before each factory call that it
		/// is passed into.
		/// </summary>
		[Inject] private ITimelineSetupDecoder _decoder;


		/// <summary>
		/// Null until Setup runs, so any create or play call made before then throws on
		/// ContainsKey.
		/// </summary>
		private Dictionary<string, TimelineSetupData> _timelineMap;
		/// <summary>
		/// Passed to the factory for every player that is created.
		/// </summary>
		private Transform _rootTransform;

		//Holds active timeline.
		Dictionary<string, List<ITimelineObjectPlayer>> _activeTimelines = new Dictionary<string, List<ITimelineObjectPlayer>>();
		/// <summary>
		/// Filled by PauseTimelines with only the players it actually paused, keyed the same way as
		/// the active lists, and emptied by ResumeTimelines.
		/// </summary>
		Dictionary<string, List<ITimelineObjectPlayer>> _pausedTimelines = new Dictionary<string, List<ITimelineObjectPlayer>>();


		/// <summary>
		/// Call this before creating any timeline. Calling it again replaces the map and root for
		/// later calls but keeps the players already registered.
		/// </summary>
		public void Setup( Transform rootTransform, TimelineMap map ) {
			_rootTransform = rootTransform;
			_timelineMap = map.GetDictionary();
		}

		
		/// <summary>
		/// Creates a timeline object player for a timeline setup data.
		/// </summary>
		public ITimelineObjectPlayer CreateTimeline( string timelineKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true ) {
			// An unknown key logs an error and returns null, and nothing is registered.
			if ( _timelineMap.ContainsKey( timelineKey ) ) {
				// Must come before the factory call, because the decoder is handed to the factory
				// and is shared across calls.
				_decoder.SetTimelineKey( timelineKey );
				
				//Generate the playable director and object player bundles.
				ITimelineObjectPlayer objectPlayer = _timelineCreatorFactory.Create( _timelineMap[ timelineKey ], _rootTransform, _decoder, timelineMetadata, destroyOnComplete );
				PlayableDirector director = objectPlayer.PlayableDirector;

				// Unmuting everything first means the only tracks left muted are those named in
				// this call's metadata, whatever mute state the director's tracks had before.
				TimelineUtils.UnmuteAllTimelineTracks( director );

				// Without metadata, no mutes or clip replacements are applied. Inside the metadata
				// each list is optional and is skipped when null.
				if ( timelineMetadata != null ) {
					List<string> muteList = timelineMetadata.MuteList;
					if ( muteList != null ) {
						foreach ( string trackName in muteList ) {
							TimelineUtils.MuteTimelineTrack( director, trackName );
						}
					}

					//Handles swapping audio clips.
					List<TimelineSwappableAudioClip> swappableAudioClips = timelineMetadata.SwappableAudioClips;
					if ( swappableAudioClips != null ) {
						foreach ( TimelineSwappableAudioClip swapData in swappableAudioClips ) {
							// A swap names both a track and a clip, while the sequence and
							// control-clip settings below find their clip by clip name only.
							TimelineUtils.SwapAudioClip( director, swapData.TrackName, swapData.ClipName, swapData.AudioClipToSwapTo );
						}
					}

					//Handles setting audio source sequence clips
					List<TimelineSettableAudioSourceSequence> audioSourceSequences = timelineMetadata.SettableAudioSourceSequences;
					if ( audioSourceSequences != null ) {
						foreach ( TimelineSettableAudioSourceSequence settableAudioSourceSequenceData in audioSourceSequences ) {
							TimelineUtils.SetAudioSourceSequence( director, settableAudioSourceSequenceData.ClipName, settableAudioSourceSequenceData.AudioClipSequence );
						}
					}

					//Handles setting audio source clips.
					List<TimelineSettableAudioSourceClip> settableAudioControlClips = timelineMetadata.SettableAudioSourceClips;
					if ( settableAudioControlClips != null ) {
						foreach ( TimelineSettableAudioSourceClip settableAudioSourceClipData in settableAudioControlClips ) {
							TimelineUtils.SetAudioSourceControlClip( director, settableAudioSourceClipData.ClipName, settableAudioSourceClipData.AudioClip );
						}
					}
				}
				
				// Several players can share one key, listed in creation order. The index in
				// SkipTimelineToEnd refers to this order, and removals in PauseTimelines shift the
				// later indexes.
				if ( _activeTimelines.ContainsKey( timelineKey ) ) {
					_activeTimelines[ timelineKey ].Add( objectPlayer );
				} else {
					List<ITimelineObjectPlayer> timelines = new List<ITimelineObjectPlayer>();
					timelines.Add( objectPlayer );
					_activeTimelines.Add( timelineKey, timelines );
				}
				
				return objectPlayer;
			} else {
				Debug.LogError( "No timeline found in map with key: " + timelineKey );
			}

			return null;
		}

		public ITimelineObjectPlayer CreateTimeline( object timelineEnumKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true ) {
			// For an enum, ToString gives the member name, so an enum member Intro looks up the
			// key "Intro". A null argument throws before any lookup.
			return CreateTimeline( timelineEnumKey.ToString(), timelineMetadata, destroyOnComplete );
		}
		
		/// <summary>
		/// Same setup as CreateTimeline, except the player is started at once.
		/// </summary>
		public IPromise PlayTimeline ( string timelineKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true ) {

			// Repeats CreateTimeline's setup step for step, then starts the player and returns the
			// promise from Play.
			if( _timelineMap.ContainsKey( timelineKey ) ) {
				_decoder.SetTimelineKey( timelineKey );
				
				//Generate the playable director and object player bundles.
				ITimelineObjectPlayer objectPlayer = _timelineCreatorFactory.Create( _timelineMap[ timelineKey ], _rootTransform, _decoder, timelineMetadata, destroyOnComplete );
				PlayableDirector director = objectPlayer.PlayableDirector;

				TimelineUtils.UnmuteAllTimelineTracks( director );

				if ( timelineMetadata != null ) {
					List<string> muteList = timelineMetadata.MuteList;
					if ( muteList != null ) {
						foreach ( string trackName in muteList ) {
							TimelineUtils.MuteTimelineTrack( director, trackName );
						}
					}
						
					//Handles swapping audio clips.
					List<TimelineSwappableAudioClip> swappableAudioClips = timelineMetadata.SwappableAudioClips;
					if ( swappableAudioClips != null ) {
						foreach ( TimelineSwappableAudioClip swapData in swappableAudioClips ) {
							TimelineUtils.SwapAudioClip( director, swapData.TrackName, swapData.ClipName, swapData.AudioClipToSwapTo );
						}
					}
					//Handles setting audio source sequence clips
					List<TimelineSettableAudioSourceSequence> audioSourceSequences = timelineMetadata.SettableAudioSourceSequences;
					if ( audioSourceSequences != null ) {
						foreach ( TimelineSettableAudioSourceSequence settableAudioSourceSequenceData in audioSourceSequences ) {
							TimelineUtils.SetAudioSourceSequence( director, settableAudioSourceSequenceData.ClipName, settableAudioSourceSequenceData.AudioClipSequence );
						}
					}
					//Handles setting audio source clips.
					List<TimelineSettableAudioSourceClip> settableAudioControlClips = timelineMetadata.SettableAudioSourceClips;
					if ( settableAudioControlClips != null ) {
						foreach ( TimelineSettableAudioSourceClip settableAudioSourceClipData in settableAudioControlClips ) {
							TimelineUtils.SetAudioSourceControlClip( director, settableAudioSourceClipData.ClipName, settableAudioSourceClipData.AudioClip );
						}
					}
				}

				if ( _activeTimelines.ContainsKey( timelineKey ) ) {
					_activeTimelines[ timelineKey ].Add( objectPlayer );
				} else {
					List<ITimelineObjectPlayer> timelines = new List<ITimelineObjectPlayer>();
					timelines.Add( objectPlayer );
					_activeTimelines.Add( timelineKey, timelines );
				}
				
				//Play the created timeline.
				return objectPlayer.Play();
			} else {
				Debug.LogError( "No timeline found in map with key: " + timelineKey );
			}

			// An unknown key yields an already resolved promise rather than null, so callers that
			// chain on the result still continue.
			return Promise.Resolved();
		}

		public IPromise PlayTimeline( object timelineEnumKey, TimelineMetadata timelineMetadata = null, bool destroyOnComplete = true ) {
			return PlayTimeline( timelineEnumKey.ToString(), timelineMetadata, destroyOnComplete );
		}
		
		public void PauseTimelines() {
			// Clearing first drops any set left by an earlier pause that was never resumed.
			_pausedTimelines.Clear();
			
			foreach ( KeyValuePair<string, List<ITimelineObjectPlayer>> pair in _activeTimelines ) {
				List<ITimelineObjectPlayer> activePlayerList = pair.Value;
				
				// Walks the list backwards so that RemoveAt does not shift entries not yet
				// visited.
				for ( int i = activePlayerList.Count - 1; i >= 0; i-- ) {

					// Unity's overloaded equality makes a destroyed director compare equal to
					// null, so players whose director is gone are dropped here.
					if ( activePlayerList[ i ] == null || activePlayerList[ i ].PlayableDirector == null ) {
						//Remove
						activePlayerList.RemoveAt( i );
					}
					else {
						// Only players that are currently playing get paused and recorded, so
						// resuming never starts a player that was idle at pause time.
						if ( activePlayerList[ i ].IsPlaying ) {
							activePlayerList[ i ].Pause();

							if ( _pausedTimelines.ContainsKey( pair.Key ) ) {
								_pausedTimelines[ pair.Key ].Add( activePlayerList[ i ] );
							} else {
								List<ITimelineObjectPlayer> timelineList = new List<ITimelineObjectPlayer>();
								timelineList.Add( activePlayerList[ i ] );
								_pausedTimelines.Add( pair.Key, timelineList );
							}
						}
					}
				}
			}
		}

		public void ResumeTimelines() {
			// The removal below changes a list stored inside the dictionary, not the dictionary
			// itself, so this enumeration stays valid.
			foreach ( KeyValuePair<string, List<ITimelineObjectPlayer>> pair in _pausedTimelines ) {
				List<ITimelineObjectPlayer> pausedPlayerList = pair.Value;
				
				for ( int i = pausedPlayerList.Count - 1; i >= 0; i-- ) {
					if ( pausedPlayerList[ i ] == null || pausedPlayerList[ i ].PlayableDirector == null ) {
						//Remove
						_pausedTimelines[ pair.Key ].RemoveAt( i );
					} else {
						pausedPlayerList[ i ].Resume();
					}
				}
			}
			
			// Cleared after resuming, so a second resume does nothing until the next pause.
			_pausedTimelines.Clear();
		}
		
		/// <summary>
		/// Used to skip a timeline - or a single element in a timeline array by setting timeline index - to the end.
		/// </summary>
		public void SkipTimelineToEnd( string timelineKey, int timelineIndex = -1 ) {
			// An unknown key is ignored.
			if ( _activeTimelines.ContainsKey( timelineKey ) ) {
				// A negative index skips every player under the key. Otherwise the index must be
				// within that key's list, or the lookup throws.
				if ( timelineIndex < 0 ) {
					//Skip all
					foreach ( ITimelineObjectPlayer timelineObjectPlayer in _activeTimelines[ timelineKey ] ) {
						timelineObjectPlayer.SkipToEnd();
					}
				} else {
					_activeTimelines[ timelineKey ][ timelineIndex ].SkipToEnd();
				}
			}
		}
		
		public void SkipTimelineToEnd( object timelineEnumKey, int timelineIndex = -1 ) {
			// Converts the key with ToString, the same way as the other enum overloads.
			SkipTimelineToEnd( timelineEnumKey.ToString(), timelineIndex );
		}
	}

}
