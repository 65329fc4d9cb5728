/*
 * Playable game sound over a Unity AudioSource. It has settable name, layer, loop, pitch and time,
 * plus play, pause, unpause, stop and unload controls. It takes a clip, a mixer group, a parent
 * and a 3D position, and raises Looped, Completed and StateChanged events. DestroyOnComplete and
 * IsDestroyed describe its end of life.
 */
using CYDAVIK.GameSdk.V1.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace CYDAVIK.GameSdk.V1.Interfaces 
{
	public interface IGameSound
	{
		event GameSoundLoopedHandler Looped;
		event GameSoundCompletedHandler Completed;
		event GameSoundStateChangedEventHandler StateChanged;
		string SoundName { get; set; }
		string Layer { get; set; }
		bool Loop { get; set; }
		bool DestroyOnComplete { get; set; }
		bool IsDestroyed { get; }
		bool IsPlaying { get; }
		float Pitch { get; set; }
		float Time { get; set; }
		AudioSource AudioSource { get; }
		
		void SetClip(AudioClip audioClip);
		void SetAudioMixerGroup(AudioMixerGroup audioMixerGroup);
		void SetParent(Transform parent);
		void Set3DPosition(Vector3 position);
		void Play();
		void Unpause();
		void Stop();
		void Pause();
		void Unload();
	}
}
