/*
 * Turns enum sound keys into sound names, then plays, stops, times or fetches those sounds through
 * the injected audio and sound bank services. RegisterAudioMap must run for a category before any
 * of its keys are used, because every public method looks its key up in that category's
 * dictionary. A name may hold a format placeholder that the variable argument fills, and phoneme
 * variables lose their slashes first. Play and Stop act at once. PlayWithDelays chains an optional
 * wait, the sound and a trailing wait into one promise.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Core.Exceptions;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	/// <see cref="IWordBirdAudioManager"/>
	internal class WordBirdAudioManager : IWordBirdAudioManager
	{
		#region Variables

		/// <summary>
		/// One lookup per category, filled only by RegisterAudioMap; a key that was never
		/// registered makes the indexer throw KeyNotFoundException.
		/// </summary>
		private Dictionary<NarratorVo, string> _narratorVoStringIds = new Dictionary<NarratorVo, string>();
		private Dictionary<PhonemeSoundKeys, string> _phonemeSoundKeyStringIds = new Dictionary<PhonemeSoundKeys, string>();
		private Dictionary<ChickadeeSoundKeys, string> _chickadeeSoundKeysStringIds = new Dictionary<ChickadeeSoundKeys, string>();
		private Dictionary<SoundEffects, string> _soundEffectStringIds = new Dictionary<SoundEffects, string>();
		private Dictionary<WordSoundKeys, string> _wordSoundKeyStringIds = new Dictionary<WordSoundKeys, string>();

		[Inject] private IWaitPromiseService _waitPromiseService;
		[Inject] private IGameAudioService _audioManager;
		[Inject] private IGameSoundBankLocator _soundBankLocator;

		#endregion

		#region Public Methods

		/// <summary>
		/// Keys and values pair by index: AudioKeys[i] is parsed as a member name of the category's
		/// enum, and AudioValues[i] becomes its sound name. The dictionary is cleared first, so
		/// each call replaces that category. A key string that no case matches changes nothing.
		/// Enum.Parse throws on an unknown or case-mismatched name, Add throws on a repeated key,
		/// and fewer values than keys runs past the end of AudioValues; any of these leaves the
		/// category partly filled.
		/// </summary>
		public void RegisterAudioMap( string key, WordBirdAudioMap map )
		{
			switch( key ) {
				case "NarratorVoAudioMap":
					_narratorVoStringIds.Clear();
					for( int i = 0; i < map.AudioKeys.Count; i++ ) {
						string enumName = map.AudioKeys[i];
						NarratorVo enumValue = (NarratorVo)Enum.Parse( typeof( NarratorVo ), enumName );

						string soundId = map.AudioValues[i];
						_narratorVoStringIds.Add( enumValue, soundId );
					}break;
				case "PhonemeAudioMap":
					_phonemeSoundKeyStringIds.Clear();
					for( int i = 0; i < map.AudioKeys.Count; i++ ) {
						string enumName = map.AudioKeys[i];
						PhonemeSoundKeys enumValue = (PhonemeSoundKeys)Enum.Parse( typeof( PhonemeSoundKeys ), enumName );

						string soundId = map.AudioValues[i];
						_phonemeSoundKeyStringIds.Add( enumValue, soundId );
					}break;
				case "ChickadeeAudioMap":
					_chickadeeSoundKeysStringIds.Clear();
					for( int i = 0; i < map.AudioKeys.Count; i++ ) {
						string enumName = map.AudioKeys[i];
						ChickadeeSoundKeys enumValue = (ChickadeeSoundKeys)Enum.Parse( typeof( ChickadeeSoundKeys ), enumName );

						string soundId = map.AudioValues[i];
						_chickadeeSoundKeysStringIds.Add( enumValue, soundId );
					}
					break;
				case "SoundEffectsAudioMap":
					_soundEffectStringIds.Clear();
					for( int i = 0; i < map.AudioKeys.Count; i++ ) {
						string enumName = map.AudioKeys[i];
						SoundEffects enumValue = (SoundEffects)Enum.Parse( typeof( SoundEffects ), enumName );

						string soundId = map.AudioValues[i];
						_soundEffectStringIds.Add( enumValue, soundId );
					}
					break;
				case "TileWordAudioData":
					_wordSoundKeyStringIds.Clear();
					for( int i = 0; i < map.AudioKeys.Count; i++ ) {
						string enumName = map.AudioKeys[i];
						WordSoundKeys enumValue = (WordSoundKeys)Enum.Parse( typeof( WordSoundKeys ), enumName );

						string soundId = map.AudioValues[i];
						_wordSoundKeyStringIds.Add( enumValue, soundId );
					}
					break;
			}
		}

		#region Play

		public IPromise Play( NarratorVo key, string variable = "" )
		{
			return Play( _narratorVoStringIds[key], variable );
		}

		public IPromise Play( SoundEffects key, string variable = "" )
		{
			return Play( _soundEffectStringIds[key], variable );
		}

		public IPromise Play( WordSoundKeys key, string variable )
		{
			// A word sound with no variable is skipped and reported as already resolved, before
			// the dictionary is read.
			if( String.IsNullOrEmpty( variable ) ) { return Promise.Resolved(); }
			return Play( _wordSoundKeyStringIds[key], variable );
		}

		public IPromise Play( PhonemeSoundKeys key, string variable )
		{
			var phonemeBase = variable;
			if( !String.IsNullOrEmpty( phonemeBase ) ) {
				// Slashes are stripped, so a variable of /b/ fills the name as b; an empty
				// variable resolves without playing.
				phonemeBase = phonemeBase.Replace( "/", "" );
			}else { return Promise.Resolved(); }
			return Play( _phonemeSoundKeyStringIds[key], phonemeBase );
		}
		public IPromise Play( ChickadeeSoundKeys key, string variable = "" )
		{
			return Play( _chickadeeSoundKeysStringIds[key], variable );
		}
		/// <summary>
		/// Each public Play overload that reaches a sound name ends here; an empty sound name
		/// yields an already-resolved promise instead of a call to the audio service.
		/// </summary>
		private IPromise Play( string soundName, string variable)
		{
			if( !string.IsNullOrEmpty( soundName ) ) {
				return _audioManager.Play( CombineSoundName( soundName, variable ) );
			}
			IPromise retProm = Promise.Resolved();
			return retProm;
		}
		#endregion

		#region Stop

		public void Stop( NarratorVo key, string variable = "" )
		{
			Stop( _narratorVoStringIds[key], variable );
		}

		public void Stop( SoundEffects key, string variable = "" )
		{
			Stop( _soundEffectStringIds[key], variable );
		}

		/// <summary>
		/// Stopping a word or phoneme sound with an empty variable does nothing, mirroring the skip
		/// in Play.
		/// </summary>
		public void Stop( WordSoundKeys key, string variable )
		{
			if( !string.IsNullOrEmpty( variable ) ) {
				this.Stop( this._wordSoundKeyStringIds[key], variable );
			}
		}

		public void Stop( PhonemeSoundKeys key, string variable )
		{
			if( !string.IsNullOrEmpty( variable ) ) {
				this.Stop( this._phonemeSoundKeyStringIds[key], variable.Replace( "/", "" ) );
			}
		}

		public void Stop( ChickadeeSoundKeys key, string variable = "" )
		{
			Stop( _chickadeeSoundKeysStringIds[key], variable );
		}

		/// <summary>
		/// The name is formatted exactly as in Play, so Stop must receive the same variable Play
		/// did to reach the same sound.
		/// </summary>
		private void Stop( string soundName, string variable )
		{
			if( !string.IsNullOrEmpty( soundName ) ) {
				_audioManager.Stop( CombineSoundName( soundName, variable ), true );
			}
		}

		#endregion

		#region Play w/ Delays

		public IPromise PlayWithDelays( NarratorVo key, string variable = "", float delay = 0, float waitAfter = 0.25f )
		{
			return PlayWithDelays( _narratorVoStringIds[key], variable, delay, waitAfter );
		}
		public IPromise PlayWithDelays( SoundEffects key, string variable = "", float delay = 0, float waitAfter = 0.25f )
		{
			return PlayWithDelays( _soundEffectStringIds[key], variable, delay, waitAfter );
		}
		public IPromise PlayWithDelays( WordSoundKeys key, string variable = "", float delay = 0, float waitAfter = 0.25f )
		{
			if( String.IsNullOrEmpty( variable ) ) { return Promise.Resolved(); }
			return PlayWithDelays( _wordSoundKeyStringIds[key], variable, delay, waitAfter );
		}
		public IPromise PlayWithDelays( PhonemeSoundKeys key, string variable = "", float delay = 0, float waitAfter = 0.25f )
		{
			var phonemeBase = variable;
			if( !String.IsNullOrEmpty( phonemeBase ) ) {
				phonemeBase = phonemeBase.Replace( "/", "" );
			}else { return Promise.Resolved(); }
			return PlayWithDelays( _phonemeSoundKeyStringIds[key], phonemeBase, delay, waitAfter );
		}
		public IPromise PlayWithDelays( ChickadeeSoundKeys key, string variable = "", float delay = 0, float waitAfter = 0.25f )
		{
			return PlayWithDelays( _chickadeeSoundKeysStringIds[key], variable, delay, waitAfter );
		}
		/// <summary>
		/// Builds the steps as functions and hands them to PromiseUtilities.Sequence, so each wait
		/// or play starts only when its function is invoked. Example: delay 0 and waitAfter 0.25
		/// give two steps, the sound and then a 0.25 wait. Delay 1 and waitAfter 0 give a 1 wait
		/// and then the sound. A zero or negative value adds no step.
		/// </summary>
		private IPromise PlayWithDelays( string soundName, string variable, float delay, float waitAfter )
		{
			if( string.IsNullOrEmpty( soundName ) ) { return Promise.Resolved(); }

			var sequenceFuncList = new List<Func<IPromise>>();

			if( delay > 0 )
			{
				sequenceFuncList.Add( () => {
					var waitPromise = _waitPromiseService.Create( delay );
					var waitPromiseRun = waitPromise.Run();
					// A cancel request on the running wait is forwarded to the wait itself, which
					// is cancelled with a PromiseException.
					waitPromiseRun.CancelRequested += ( s, t ) => {
						waitPromise.Cancel( new PromiseException() );
					};
					return waitPromiseRun;
				} );
			}

			sequenceFuncList.Add( () => 
				_audioManager.Play( CombineSoundName( soundName, variable ) )
			);
			
			// Wait after each file.
			if( waitAfter > 0 )
            {
				sequenceFuncList.Add( () => {
					var waitPromise = _waitPromiseService.Create( waitAfter );
					var waitPromiseRun = waitPromise.Run();
					waitPromiseRun.CancelRequested += ( s, t ) => {
						waitPromise.Cancel( new PromiseException() );
					};
					return waitPromiseRun;
				} );
			}
			
			return PromiseUtilities.Sequence( sequenceFuncList );
		}
		#endregion

		/// <summary>
		/// The variable fills the {0} slot through string.Format, so a name such as word_{0} with
		/// variable cat becomes word_cat. An empty variable returns the name untouched, and a name
		/// with no placeholder ignores the variable. Unbalanced braces in the name make
		/// string.Format throw FormatException.
		/// </summary>
		private string CombineSoundName( string soundName, string variable = "" )
		{
			if( string.IsNullOrEmpty( variable ) ) { return soundName; }
			return string.Format( soundName, variable );
		}
		#region GetSoundClipDuration
		/// <summary>
		/// Returns 0 for an empty variable without touching the dictionary or the sound banks.
		/// </summary>
		public float GetSoundClipDuration( PhonemeSoundKeys key, string variable )
		{
			var phonemeBase = variable;
			if( !String.IsNullOrEmpty( phonemeBase ) ) {
				phonemeBase = phonemeBase.Replace( "/", "" );
			}else { return 0; }
			return GetSoundClipDuration(CombineSoundName( _phonemeSoundKeyStringIds[key], phonemeBase ));
		}
		public float GetSoundClipDuration( WordSoundKeys key, string variable )
		{
			if( String.IsNullOrEmpty( variable ) ) { return 0; }
			return GetSoundClipDuration( CombineSoundName( _wordSoundKeyStringIds[key], variable ) );
		}
		/// <summary>
		/// Unlike Play for the same key, an empty variable here returns 0 instead of looking the
		/// name up.
		/// </summary>
		public float GetSoundClipDuration( NarratorVo key, string variable )
		{
			if( String.IsNullOrEmpty( variable ) ) { return 0; }
			return GetSoundClipDuration( CombineSoundName( _narratorVoStringIds[key], variable ) );
		}
		/// <summary>
		/// Finds the bank that holds the clip, fetches that bank as loaded, and returns the clip's
		/// length in seconds. The bank must be loaded and the sound must exist, since no lookup
		/// result is checked for null.
		/// </summary>
		private float GetSoundClipDuration( string clipName )
		{
		    var soundUrlString = this._soundBankLocator.GetBankWithSound(clipName);
		    IGameSoundConfig config;
		    var locatedSoundBank = _soundBankLocator.GetLoadedBank(soundUrlString);
		    return locatedSoundBank.GetSound(clipName, out config).AudioSource.clip.length;
		}
		#endregion
		#region GetAudioSource
		/// <summary>
		/// No empty-variable check here; an empty variable leaves the registered name unchanged
		/// before the bank lookup.
		/// </summary>
		public AudioSource GetAudioSource( ChickadeeSoundKeys key, string variable = "" )
		{
			return GetAudioSource( CombineSoundName( _chickadeeSoundKeysStringIds[key], variable ) );
		}
		public AudioSource GetAudioSource( SoundEffects key, string variable = "" )
		{
			return GetAudioSource( CombineSoundName( _soundEffectStringIds[key], variable ) );
		}
		public AudioSource GetAudioSource( NarratorVo key, string variable = "" )
		{
			return GetAudioSource( CombineSoundName( _narratorVoStringIds[key], variable ) );
		}
		/// <summary>
		/// Same bank lookup as GetSoundClipDuration, but returns the AudioSource itself rather than
		/// its clip length.
		/// </summary>
		private AudioSource GetAudioSource( string clipName )
		{
		    var soundUrlString = this._soundBankLocator.GetBankWithSound(clipName);
		    IGameSoundConfig config;
		    var locatedSoundBank = _soundBankLocator.GetLoadedBank(soundUrlString);
		    return locatedSoundBank.GetSound(clipName, out config).AudioSource;
		}
		#endregion

		#endregion
	}
}
