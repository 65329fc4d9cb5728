/*
 * Keys for chickadee voice lines, including word readings and Alt variants of some reactions.
 */
namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Audio
{
	internal enum ChickadeeSoundKeys
	{
		Word,
		ElongatedWord,
		Ununh,
		Alright,
		Awesome,
		Bonus,
		LetsPlay,
		Mmhmmm,
		Nope,
		Ok,
		Uhhunh,
		WannaPlay,
		Yeah,
		AwesomeAlt,
		AlrightAlt,
		NopeAlt,
		OhYeahAlt,
		Yes,
		Nice,
	}
}
