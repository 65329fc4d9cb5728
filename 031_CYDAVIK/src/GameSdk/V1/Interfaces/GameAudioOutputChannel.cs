/*
 * Output channels that IGameAudioOutputService routes mixers, sources and sounds to.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public enum GameAudioOutputChannel
	{
		Background,
		SoundEffects,
		VoiceOver,
		VoiceChat,
		UserInterface,
		Ambient,
		Custom1,
		Custom2,
		Custom3,
		Music
	}
}
