/*
 * Holds the activity's deserialized game data: an array of rounds and one difficulty setting
 * shared by all of them. Json.NET sets only members marked JsonProperty here, including the
 * private _target_key and _distractors. Init must run after deserialization: it shuffles the
 * rounds, then hands each one the difficulty and its position in the new order, from which the
 * round derives its car speed and help flags.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    // /// <summary>
    // /// A class containing the game data, given to the game on initialization.
    // /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class BumperTilesGameDataPayload : GameDataPayload
    {
        [JsonProperty] public BumperTilesRoundDataPayload[] RoundData { get; private set; }
        [JsonProperty] public DifficultySetting DifficultySetting { get; private set; }

        public void Init()         
        {
            CollectionUtilities.Shuffle(RoundData);
            
            // The index is counted after shuffling, so RoundIndex follows play order, not the
            // order in the JSON.
            var i = 0;
            foreach (var roundData in RoundData)
            {
                roundData.Init(DifficultySetting, i);
                i++;
            }
        }
    }

    // /// <summary>
    // /// A class containing the data for an individual round, assigned by the game data payload.
    // /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    class BumperTilesRoundDataPayload
    {
        [JsonProperty] private string _target_key { get; set; }    
        
        public string Target
        {
            get { return _target_key; }
        }

        [JsonProperty] private Dictionary<string, string[]> _distractors { get; set; }
        
        public bool SayLetterOnTap { get; private set; }
        public bool ForceHelpingHand { get; private set; }
        public float CarSpeed { get; private set; }
        public DifficultySetting Difficulty { get; private set; }
        public bool ShowLetter { get; private set; }
        public int RoundIndex { get; private set; }

        public void Init(DifficultySetting difficultySetting, int roundIndex)
        {
            Difficulty = difficultySetting;
            RoundIndex = roundIndex;
            
            // Tutorial alone forces the helping hand, Boss alone turns off saying the letter on
            // tap, and Hard and Boss hide the letter.
            ForceHelpingHand = difficultySetting == DifficultySetting.Tutorial;
            SayLetterOnTap = difficultySetting != DifficultySetting.Boss;
            ShowLetter = difficultySetting != DifficultySetting.Hard && difficultySetting != DifficultySetting.Boss;

            switch (difficultySetting)
            {
                case DifficultySetting.Tutorial:
                    CarSpeed = .0125f;
                    break;
                case DifficultySetting.Easy:
                    CarSpeed = .02f;
                    break;
                // Where the default case sits does not affect matching; any setting other than the
                // four named ones gets .033.
                default:
                    CarSpeed = .033f;
                    break;
                case DifficultySetting.Hard:
                    CarSpeed = .045f;
                    break;
                case DifficultySetting.Boss:
                    CarSpeed = .06f;
                    break;
            };
        }

        /// <summary>
        /// Builds and shuffles a fresh list on each read: three copies of Target plus every letter
        /// in the distractor entry that ElementAt(0) returns. Example: Target "b" with that entry
        /// holding ["d","p"] gives five letters, three of them "b". An empty distractor dictionary
        /// makes ElementAt throw.
        /// </summary>
        public List<string> AllLetters
        {
            get
            {
                var letters = new List<string>();                

                letters.Add(Target);
                letters.Add(Target);
                letters.Add(Target);

                letters.AddRange(_distractors.ElementAt(0).Value);

                CollectionUtilities.Shuffle(letters);

                return letters;
            }
        }
    }
}
