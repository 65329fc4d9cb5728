/*
 * Holds strings, read from JSON, for the Sound Slider game's music, spoken prompts and sound
 * effects. Code outside the class can only read them. Each JSON key matches its property name. A
 * property whose key is missing from the data keeps its default of null, so callers receive null
 * rather than an error.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	/// <summary>
	/// With no declared constructor, Newtonsoft.Json builds instances through the implicit
	/// parameterless one and writes each value through the private setters that JsonProperty opts
	/// in.
	/// </summary>
	public class SoundSliderAudio
	{
		/// <summary>
		/// Each property takes its JSON key from its own name, so renaming a property here stops it
		/// loading and leaves it null unless the data is renamed to match.
		/// </summary>
		[JsonProperty] public string Music { get; private set; }
		[JsonProperty] public string ChantX { get; private set; }
		[JsonProperty] public string DragTheSoundToTheLaneWithTheMatchingLetter { get; private set; }
		[JsonProperty] public string DragTheSoundToThisLane { get; private set; }
		[JsonProperty] public string EveryTimeYouMakeACorrectMatchYouCollectALetterTile { get; private set; }
		[JsonProperty] public string GreatJobYouMatchedTheLetterAndSound { get; private set; }
		[JsonProperty] public string KeepPracticing { get; private set; }
		[JsonProperty] public string LetsFindIt { get; private set; }
		[JsonProperty] public string LetsTryAnotherOne { get; private set; }
		[JsonProperty] public string LetterXStandsForTheSoundY { get; private set; }
		[JsonProperty] public string TapToHearThisSound { get; private set; }
		[JsonProperty] public string ThatSoundHasAMatchingLetter { get; private set; }
		[JsonProperty] public string WhoaWayToGoYouWonTheGame { get; private set; }
		[JsonProperty] public string FindTheLetterThatMatchesTheSoundX { get; private set; }
		[JsonProperty] public string OopsTryAgain { get; private set; }
		[JsonProperty] public string RememberX { get; private set; }
		[JsonProperty] public string RememberXStandsForY { get; private set; }
		[JsonProperty] public string TryAgain { get; private set; }
		[JsonProperty] public string UhOh { get; private set; }
		[JsonProperty] public string UhOhLetsDoThisTogether { get; private set; }
		[JsonProperty] public string AlrightLetsPlayTheGame { get; private set; }
		[JsonProperty] public string HereIsTheLetterX { get; private set; }
		[JsonProperty] public string SayItWithMe { get; private set; }
		[JsonProperty] public string TapToFindOutWhatAnimalBeginsWithTheSoundX { get; private set; }
		[JsonProperty] public string TapToFindOutWhatAnimalEndsWithTheSoundX { get; private set; }
		[JsonProperty] public string WelcomeToSoundSliderInThisGameYouWillMatchSoundsToTheirLetters { get; private set; }
		[JsonProperty] public string AnimalChorusX { get; private set; }
		/// <summary>
		/// Properties prefixed SFX_ group the sound effects; the prefix is part of the JSON key, so
		/// it has to stay in step with the data.
		/// </summary>
		[JsonProperty] public string SFX_Intro { get; private set; }
		[JsonProperty] public string SFX_CorrectAnswer { get; private set; }
		[JsonProperty] public string SFX_WrongAnswer { get; private set; }
		[JsonProperty] public string SFX_BoosterLoop { get; private set; }
		[JsonProperty] public string SFX_BlurtPickup { get; private set; }
		[JsonProperty] public string SFX_BlurtDrop { get; private set; }
		[JsonProperty] public string SFX_BlurtReturn { get; private set; }
		[JsonProperty] public string SFX_BlurtLaunch { get; private set; }
		[JsonProperty] public string SFX_DiscoSequence { get; private set; }
		[JsonProperty] public string SFX_TokensRaise { get; private set; }
		[JsonProperty] public string SFX_TokensSink { get; private set; }
		[JsonProperty] public string SFX_TokenAndTileFlip { get; private set; }
		[JsonProperty] public string SFX_TileJumpToSlot { get; private set; }
		[JsonProperty] public string SFX_TokenTap { get; private set; }
		[JsonProperty] public string SFX_TileSlideAway { get; private set; }
		[JsonProperty] public string SFX_LoseOutro { get; private set; }
		[JsonProperty] public string SFX_WinOutro { get; private set; }
		[JsonProperty] public string SFX_TileBounceForward { get; private set; }
		[JsonProperty] public string SFX_PhonemePoof { get; private set; }
		[JsonProperty] public string BlurtPhonemeX { get; private set; }
		[JsonProperty] public string NarrLetterX { get; private set; }
		/// <summary>
		/// From here the list repeats earlier prompts in a plural form, such as LetsFindThem beside
		/// LetsFindIt and TheLettersXStandForTheSoundY beside LetterXStandsForTheSoundY, so the
		/// data carries a separate string for each variant.
		/// </summary>
		[JsonProperty] public string WelcomeBackToSoundSliderLetsMatchSoundsToTheirLetters { get; private set; }
		[JsonProperty] public string ThatSoundHasMatchingLetters { get; private set; }
		[JsonProperty] public string LetsFindThem { get; private set; }
		[JsonProperty] public string TheLettersXStandForTheSoundY { get; private set; }
		[JsonProperty] public string GreatJobYouMatchedTheLettersAndSound { get; private set; }
		[JsonProperty] public string DragTheSoundToTheLaneWithTheMatchingLetters { get; private set; }
		[JsonProperty] public string FindTheLettersThatMatchTheSoundX { get; private set; }
		[JsonProperty] public string WhoaWayToGoYouFoundAllTheLetterTiles { get; private set; }
	}
}
