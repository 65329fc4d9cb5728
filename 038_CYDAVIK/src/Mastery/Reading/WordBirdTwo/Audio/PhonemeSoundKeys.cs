/*
 * Selects which phoneme recording plays: normal, elongated or elongated nasal.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	internal enum PhonemeSoundKeys
	{
		Normal,
		Elongated,
		ElongatedNasal
	}
}
