/*
 * Builds the level's round list and normalises each round in place while doing so. Every answer
 * and choice string loses its slashes, and substitute rounds get a rebuilt choice list. The
 * caller's arrays are changed directly, because Rounds holds the same reference.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.SoundBlaster.Gameplay.Actions;
using Newtonsoft.Json;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.GameData
{
    internal class LevelDataPayload : GameDataPayload
    {
        [JsonProperty("round_data")]
        public RoundDataPayload[] Rounds { get; set; }


        public LevelDataPayload(RoundDataPayload[] rounds)
        {
            Rounds = rounds;

            for (var i = 0; i < Rounds.Length; i++)
            {
                for (var j = 0; j < Rounds[i].Answer.Length; j++)
                {
                    Rounds[i].Answer[j] = Rounds[i].Answer[j].Replace("/", "");
                }
                
                for (var j = 0; j < Rounds[i].Choices.Length; j++)
                {
                    Rounds[i].Choices[j] = Rounds[i].Choices[j].Replace("/", "");
                }

                // For either substitute action, the choices become the first three existing
                // choices plus the answer at Position. For example, choices [b,d,g,x], answer
                // [c,a,t] and Position 0 give [b,d,g,c]. Choices needs at least three entries, and
                // Position must be a valid Answer index.
                if (Rounds[i].Action == GameplayActionType.substitute || Rounds[i].Action == GameplayActionType.tutorial_substitute)
                {
                    var position = Rounds[i].Position;
                    string[] choices = {Rounds[i].Choices[0], Rounds[i].Choices[1], Rounds[i].Choices[2], Rounds[i].Answer[position]};
                    rounds[i].Choices = choices;
                }
            }
        }
    }
}
