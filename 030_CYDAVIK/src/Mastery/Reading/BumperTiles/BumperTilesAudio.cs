/*
 * Carries the sound names for this activity as strings that Json.NET fills in from the activity's
 * JSON. Each property is public to read but has a private setter, which Json.NET can still write
 * because of the JsonProperty attribute, so the values are fixed once deserialized. JSON keys are
 * matched against the property names, and a key that is absent from the JSON leaves its property
 * null. BumperTilesAudioManager reads the five TileExcited names from an injected instance of this
 * class to build its random excited-sound pool.
 */
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // /// <summary>
    // /// A class that contains the audio file names that are specific to this activity.
    // /// </summary>
    public class BumperTilesAudio
    {
        [JsonProperty] public string Music { get; private set; }
        [JsonProperty] public string CarMotors { get; private set; }
        [JsonProperty] public string BitsyX { get; private set; }
        [JsonProperty] public string TileX { get; private set; }
        [JsonProperty] public string TileConfusedX { get; private set; }
        [JsonProperty] public string TimeToLearnSomeNewLetters { get; private set; }
        [JsonProperty] public string Fantastic { get; private set; }
        [JsonProperty] public string NiceWork { get; private set; }
        [JsonProperty] public string Terrific { get; private set; }
        [JsonProperty] public string GreatJobYouLearnedSomeNewLetters { get; private set; }
        [JsonProperty] public string IfYouWantToHearTheLetterYoureLookingForTapHere { get; private set; }
        [JsonProperty] public string LetsPlayBumperTiles { get; private set; }
        [JsonProperty] public string NiceTry { get; private set; }
        [JsonProperty] public string GoodTry { get; private set; }
        [JsonProperty] public string TryAgain { get; private set; }
        [JsonProperty] public string OnlyTapTheLetterTilesThatHaveTheLetter { get; private set; }
        [JsonProperty] public string ReadySetGo { get; private set; }
        [JsonProperty] public string TapAllOfTheTilesThatHaveTheLetter { get; private set; }
        [JsonProperty] public string TheLetterXLooksLikeThis { get; private set; }
        [JsonProperty] public string TileDisappointed1 { get; private set; }
        [JsonProperty] public string TileDisappointed2 { get; private set; }
        /// <summary>
        /// TileExcited1 through TileExcited5 form the pool that
        /// BumperTilesAudioManager.PlayExcitedSFX shuffles and plays one at a time; a null name
        /// here is still added to that pool and passed to the audio service.
        /// </summary>
        [JsonProperty] public string TileExcited1 { get; private set; }
        [JsonProperty] public string TileExcited2 { get; private set; }
        [JsonProperty] public string TileExcited3 { get; private set; }
        [JsonProperty] public string TileExcited4 { get; private set; }
        [JsonProperty] public string TileExcited5 { get; private set; }
        /// <summary>
        /// Names prefixed SFX_ are deserialized the same way as the others, and the prefix is part
        /// of the JSON key they must match.
        /// </summary>
        [JsonProperty] public string SFX_CorrectAnswer { get; private set; }
        [JsonProperty] public string SFX_WrongAnswer { get; private set; }
        [JsonProperty] public string SFX_CarPickUp { get; private set; }
        [JsonProperty] public string SFX_Intro { get; private set; }
        [JsonProperty] public string SFX_Outro { get; private set; }
        [JsonProperty] public string SFX_SignPickUp { get; private set; }
        [JsonProperty] public string SFX_SignFlip { get; private set; }
        [JsonProperty] public string SFX_Checkmark { get; private set; }
        [JsonProperty] public string SFX_FlagWipe { get; private set; }
        [JsonProperty] public string SFX_CraneMove1 { get; private set; }
        [JsonProperty] public string SFX_CraneMove2 { get; private set; }
    }
}
