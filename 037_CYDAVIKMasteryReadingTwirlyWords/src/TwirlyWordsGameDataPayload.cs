/*
 * Holds round data deserialized from JSON, plus summary structs that are written back out. For
 * every identify_word round, the constructor builds AllWords: the answer, then the round's
 * distractors in shuffled order, with a second copy of the answer inserted at a random position.
 * GameplayMode and IsTutorial are both derived from the action string.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CYDAVIK.Mastery.Reading.Shared.V1.ActivityServices.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
    public class TwirlyWordsGameDataPayload : GameDataPayload
    {
        public enum GameMode
        {
            build_word,
            identify_word,
            photos
        }

        [JsonProperty("round_data")]
        public TwirlyWordsRoundDataPayload[] Rounds { get; set; }
        [JsonProperty("speed_multipliers")]
        public float[] SpeedMultipliers { get; set; }

        public TwirlyWordsGameDataPayload(TwirlyWordsRoundDataPayload[] rounds, float[] speedMultipliers)
        {
            Rounds = rounds;
            SpeedMultipliers = speedMultipliers;
            
            for(int i = 0; i < Rounds.Length; i++)
            {
                if(Rounds[i].GameplayMode == GameMode.identify_word)
                {
                    // The answer is the key of the first entry Words enumerates, and Distractors
                    // must hold the same key.
                    var first = Rounds[i].Words.ElementAt(0);
                    string answer = first.Key;
                    List<LetterData> wordList = new List<LetterData>();

                    var ItemList = new List<LetterData>(Rounds[i].Distractors[answer]);

                    // Reshuffles up to 10 times until no two neighbours share the same Word. After
                    // the tenth try the last order is kept, even if neighbours still repeat.
                    var shuffledByLetterDistractors = false;
                    var shuffleCounterLimit = 10;
                    var shuffleCounter = 0;
                    while (shuffledByLetterDistractors == false && shuffleCounter < shuffleCounterLimit)
                    {
                        shuffledByLetterDistractors = true;
                        shuffleCounter++;
                        ItemList.Shuffle();
                        for (int j = 1; j < ItemList.Count; j++)
                        {
                            if(ItemList[j].Word == ItemList[j-1].Word)
                            {
                                shuffledByLetterDistractors = false;
                                break;
                            }
                        }
                    }

                    wordList.Insert(0, Rounds[i].Words[answer]);

                    foreach (LetterData letter in ItemList)
                    {
                        wordList.Add(letter);
                    }

                    // The integer Random.Range excludes its maximum. Example: three distractors
                    // give a count of four, so rand is 2 or 3. The first copy sits at 0 and a
                    // distractor at 1, so the two answer copies never touch.
                    int rand = UnityEngine.Random.Range(2, wordList.Count);

                    wordList.Insert(rand, Rounds[i].Words[answer]);

                    Rounds[i].AllWords = wordList.ToArray();
                }
            }
        }

        public void UsedOnlyForAOTCodeGeneration()
        {
            float[] floats = new float[0];
            new List<float>();
        }
    }

    public class TwirlyWordsRoundDataPayload
    {
        [JsonProperty("action")]
        private string _action = "";
        [JsonProperty("words")]
        public Dictionary<string, LetterData> Words { get; set; }
        [JsonProperty("phonemes")]
        public Dictionary<string, LetterData[]> Phonemes { get; set; }
        [JsonProperty("distractors")]
        public Dictionary<string, LetterData[]> Distractors { get; set; }

        private string _gameplayMode = "";

        public TwirlyWordsGameDataPayload.GameMode GameplayMode
        {
            get
            {
                if(string.IsNullOrEmpty(_gameplayMode))
                {
                    // Example: tutorial_build_word has tutorial before its first underscore, so
                    // everything up to and including that underscore is removed, giving
                    // build_word. identify_word keeps its text. The result is cached after the
                    // first read. Enum.Parse throws when the text names no GameMode, for example
                    // when the action is empty.
                    _gameplayMode = _action.Split('_')[0].Contains("tutorial") ? _action.Remove(0, _action.IndexOf('_') + 1) : _action;
                }

                return (TwirlyWordsGameDataPayload.GameMode)Enum.Parse(typeof(TwirlyWordsGameDataPayload.GameMode), _gameplayMode);
            }
        }

        public LetterData[] AllWords { get; set; }

        public bool IsTutorial
        {
            get
            {
                // True when tutorial appears anywhere in the action, not only as the prefix that
                // GameplayMode strips.
                return _action.Contains("tutorial");
            }
        }
    }

    /// <summary>
    /// Newtonsoft fills the private setters because of their JsonProperty attributes.
    /// </summary>
    [System.Serializable]
    public class LetterData
    {
        [JsonProperty("phoneme")]
        public string Phoneme { get; private set; }
        [JsonProperty("word")]
        public string Word { get; private set; }
        [JsonProperty("text")]
        public string Text { get; private set; }
    }

    /// <summary>
    /// The private fields are written to JSON as word and slips through their attributes.
    /// </summary>
    public struct TwirlyWordsRoundSummary
    {
        [JsonProperty("word")]
        private readonly string _targetKey;
        [JsonProperty("slips")]
        private readonly List<TwirlyWordsAttemptData> _slips;

        public TwirlyWordsRoundSummary(string targetKey, List<TwirlyWordsAttemptData> slips)
        {
            _targetKey = targetKey;
            _slips = slips;
        }
    }

    public struct TwirlyWordsAttemptData
    {
        [JsonProperty("selected_word")]
        private readonly string _selectedWord;

        public TwirlyWordsAttemptData(string selectedWord)
        {
            _selectedWord = selectedWord;
        }
    }
}
