/*
 * Wraps the deserialized payload and offers round counts and round lookups. In the constructor it
 * counts non-video rounds and gathers the distinct image and voice-over addresses used by those
 * rounds into arrays. Video rounds add nothing to these address lists.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Activities.FrogFeeder.Scripts.Core
{
    public class FrogFeederData
    {
        public FrogFeederData(FrogFeederPayload payload)
        {
            Payload = payload;
            // Counts rounds whose VideoUrl is null; 5 rounds with 2 videos give 3.
            DefaultRoundCount = Payload.RoundDatas.Count(roundData => roundData.VideoUrl == null);
            // Empty arrays keep the properties non-null until PopulateDataAssetAddresses replaces
            // them just below.
            ImageAddresses = new string[0];
            VoAddresses = new string[0];
            PopulateDataAssetAddresses();
        }
        
        public JToken ActivityTransitionDefinitions => Payload.ActivityTransitionDefinitions;

        public int RoundCount => Payload.RoundDatas.Length;
        public int DefaultRoundCount { get; }
        public string[] ImageAddresses { get; private set; }
        public string[] VoAddresses { get; private set; }
        
        public FrogFeederPayload Payload { get; }

        public int QuestionsInRound(int roundIndex)
        {
            // An index past the last round logs an error and yields 0 rather than throwing.
            if (roundIndex > Payload.RoundDatas.Length - 1)
            {
                Debug.LogError($"No round {roundIndex}. Returning 0 for questions count.");
                return 0;
            }
            
            return GetRoundData(roundIndex).Questions.Length;
        }

        public RoundData GetRoundData(int roundIndex)
        {
            if (roundIndex > Payload.RoundDatas.Length - 1)
            {
                Debug.LogError($"No round {roundIndex}. Returning null");
                return null;
            }
            return Payload.RoundDatas[roundIndex];
        }

        /// <summary>
        /// No range check here, so an index outside the array throws.
        /// </summary>
        public bool IsRoundVideoRound(int roundIndex)
        {
            return Payload.RoundDatas[roundIndex].VideoUrl != null;
        }
        
        /// <summary>
        /// HashSets drop addresses shared between questions, so each appears once. A missing field
        /// adds a single null entry. Array order follows set enumeration, not payload order.
        /// </summary>
        private void PopulateDataAssetAddresses()
        {
            var vos = new HashSet<string>();
            var images = new HashSet<string>();
            foreach (var roundData in Payload.RoundDatas)
            {
                if (roundData.VideoUrl != null)
                {
                    continue;
                }
                
                foreach (var question in roundData.Questions)
                {
                    vos.Add(question.InstructionVoAddress);
                    
                    vos.Add(question.CorrectAnswerVoAddress);
                    vos.Add(question.FinalWrongAnswerVoAddress);
                    vos.Add(question.UnselectedInactivityVoAddress);
                    vos.Add(question.SelectedInactivityVoAddress);
                    
                    foreach (var wordData in question.PromptWords)
                    {
                        vos.Add(wordData.VoAddress);
                        vos.Add(wordData.AltVoAddress);
                        images.Add(wordData.ImageAddress);
                    }

                    // Target words add only their main audio and image.
                    foreach (var wordData in question.TargetWords)
                    {
                        vos.Add(wordData.VoAddress);
                        images.Add(wordData.ImageAddress);
                    }

                    foreach (var wordData in question.DistractorWords)
                    {
                        vos.Add(wordData.VoAddress);
                        // Distractors add alt and wrong-answer audio; prompt words add alt audio
                        // above, since ConfirmedChoice also plays it.
                        vos.Add(wordData.AltVoAddress);
                        vos.Add(wordData.WafVoAddress);
                        images.Add(wordData.ImageAddress);
                    }
                }
            }

            ImageAddresses = images.ToArray();
            VoAddresses = vos.ToArray();
        }
    }
}
