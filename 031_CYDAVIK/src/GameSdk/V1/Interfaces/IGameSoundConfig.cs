/*
 * Read-only settings for one sound: loop and destroy flags, min and max pitch and volume, a start
 * time, and overlap, output channel and clip order choices.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public interface IGameSoundConfig
	{
		string SoundName { get; }
		string Layer { get; }
		bool Loop { get; }
		bool DestroyOnComplete { get; }
		float PitchMin { get; }
		float PitchMax { get; }
		float VolumeMin { get; }
		float VolumeMax { get; }
		float Time { get; }
		GameAudioOverlapType OverlapType { get; }
		GameAudioOutputChannel OutputChannel { get; }
		GameAudioClipPlayOrder ClipPlayOrder { get; }
	}
}
