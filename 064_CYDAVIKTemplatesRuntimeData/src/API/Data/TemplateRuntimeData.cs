/*
 * Tracks progress through a Rounds array: Round indexes it to pick RoundData and to build the
 * addressable round label.
 */
namespace CYDAVIK.TemplatesRuntimeData.API.Data
{
    public class TemplateRuntimeData
    {
        public const string AddressableActivityLabel = "info";
        
        public int Round { get; set; }
        public int RoundCount => Rounds.Length;
        
        public string AddressableRoundLabel
        {
            get
            {
                // With OriginalRoundIndex 4 and Round 1 the label is round_4; with -1 it is
                // round_1.
                if(RoundData.OriginalRoundIndex >= 0)
                    return $"round_{RoundData.OriginalRoundIndex}";
                
                return $"round_{Round}";
            }
        }

        public int RetryCount { get; set; }
        public int MaxRetryCount { get; } = 3;
        public bool Popup { get; set; }

        public TemplateRoundData RoundData => Rounds[Round];

        public TemplateRoundData[] Rounds { get; set; }
    }
}
