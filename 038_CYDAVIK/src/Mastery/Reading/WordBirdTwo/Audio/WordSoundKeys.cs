/*
 * Selects which recording of a whole word plays.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	internal enum WordSoundKeys
	{
		Exclamatory,
		Elongated,
		PartiallyBlended
	}
}
