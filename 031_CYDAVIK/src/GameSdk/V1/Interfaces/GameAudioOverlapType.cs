/*
 * Overlap behaviour options that a sound config selects through IGameSoundConfig.OverlapType.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces
{
	public enum GameAudioOverlapType
	{
		Continue,
		Restart,
		Stack,
		CreateNew
	}
}
