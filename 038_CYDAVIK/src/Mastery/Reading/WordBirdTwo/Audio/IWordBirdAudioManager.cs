/*
 * Declares audio playback keyed by five sound enums plus a variable string, with maps registered
 * under a string key. Each key type has Play and PlayWithDelays overloads returning promises, and
 * Stop overloads.
 */
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	internal interface IWordBirdAudioManager
	{
		void RegisterAudioMap(string key, WordBirdAudioMap map);
		IPromise Play(NarratorVo key, string variable = "");
		IPromise Play(SoundEffects key, string variable = "");
		/// <summary>
		/// Word and phoneme overloads give no default variable, so callers must always name the
		/// word or phoneme.
		/// </summary>
		IPromise Play(WordSoundKeys key, string variable);
		IPromise Play(PhonemeSoundKeys key, string variable);
		IPromise Play(ChickadeeSoundKeys key, string variable = "");
		void Stop(NarratorVo key, string variable = "");
		void Stop(SoundEffects key, string variable = "");
		void Stop(WordSoundKeys key, string variable);
		void Stop(PhonemeSoundKeys key, string variable);
		void Stop(ChickadeeSoundKeys key, string variable = "");
		/// <summary>
		/// By default there is no delay and a waitAfter of 0.25.
		/// </summary>
		IPromise PlayWithDelays(NarratorVo key, string variable = "", float delay = 0f, float waitAfter = 0.25f);
		IPromise PlayWithDelays(SoundEffects key, string variable = "", float delay = 0f, float waitAfter = 0.25f);
		IPromise PlayWithDelays(WordSoundKeys key, string variable, float delay = 0f, float waitAfter = 0.25f);
		IPromise PlayWithDelays(PhonemeSoundKeys key, string variable, float delay = 0f, float waitAfter = 0.25f);
		IPromise PlayWithDelays(ChickadeeSoundKeys key, string variable = "", float delay = 0f, float waitAfter = 0.25f);
		/// <summary>
		/// Clip duration is offered only for phoneme, word and narrator keys, and audio sources
		/// only for chickadee, effect and narrator keys.
		/// </summary>
		float GetSoundClipDuration(PhonemeSoundKeys key, string variable);
		float GetSoundClipDuration(WordSoundKeys key, string variable);
		float GetSoundClipDuration(NarratorVo key, string variable);
		AudioSource GetAudioSource(ChickadeeSoundKeys key, string variable = "");
		AudioSource GetAudioSource(SoundEffects key, string variable = "");
		AudioSource GetAudioSource(NarratorVo key, string variable = "");
	}
}
