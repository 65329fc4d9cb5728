/*
 * Tracks the current level and round from the game data service and works out per-round values,
 * such as the correct word split into up to three letter groups. ResetForLevel loads the level
 * payload and sets the round index to -1. TryProceedToNextRound then moves the index forward, and
 * ResetForRound must follow to load that round, because most properties read the round payload.
 * For non-bonus rounds the word is split into start, middle and end groups, with certain
 * two-character pairs kept together as one group. The group at the box position is then blanked in
 * PrefilledLetters.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.WordBird.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.WordBird.GameData;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBird.PlayerData
{
    internal class PlayerDataService : IPlayerDataService
    {
        [Inject]
        private IGameDataService _gameDataService;

        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;
        private int _boxPosition;
        private string[] _prefilledLetters;
        private string[] _correctLetters;
        private int _tutorialRoundsCountInLevel;

        public int RoundsCountInLevel => _currentLevelDataPayload.Rounds.Length;
        public int CurrentRoundIndex { get; private set; }

        /// <summary>
        /// For example, round index 3 in a level with 2 tutorial rounds gives 1.
        /// </summary>
        public int CurrentNonTutorialRoundIndex => CurrentRoundIndex - _tutorialRoundsCountInLevel;
        
        public GameplayActionType CurrentActionType => _currentRoundDataPayload.Action;

        /// <summary>
        /// Missing arrays come back empty, so callers can loop over them without null checks.
        /// </summary>
        public string[] Distractors => _currentRoundDataPayload.Distractors ?? new string[0];

        public string[] Letters => _currentRoundDataPayload.Letters ?? new string[0];

        public string Letter => _currentRoundDataPayload.Letter;

        public string CurrentCorrectWord => _currentRoundDataPayload.CorrectWord;

        public string CorrectWord(int index) { return _currentLevelDataPayload.Rounds[index].CorrectWord; }

        public bool AreThereAnyDoubleLetters()
        {
            // Only build and isolate check for multi-character options; tutorial, bonus and read
            // actions reach the default and return false.
            switch (_currentRoundDataPayload.Action)
            {
                case GameplayActionType.build:
                    foreach (var str in Letters)
                    {
                        if (str.Length > 1)
                            return true;
                    }
                    foreach (var str in Distractors)
                    {
                        if (str.Length > 1)
                            return true;
                    }
                    break;
                case GameplayActionType.isolate:
                    if (Letter.Length > 1)
                        return true;
                    foreach (var str in Distractors)
                    {
                        if (str.Length > 1)
                            return true;
                    }
                    break;
                case GameplayActionType.read:
                default:
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Index of the blanked slot in the three-slot arrays; it is set only for isolate rounds in
        /// ResetForRound and otherwise keeps its earlier value.
        /// </summary>
        public int Position => _boxPosition;

        public string[] PrefilledLetters => _prefilledLetters;
        public string[] CorrectLetters => _correctLetters;

        /// <summary>
        /// The tutorial variants count as isolate or build games here, but read has no tutorial
        /// variant in this check.
        /// </summary>
        public bool IsIsolateGame { get { return CurrentActionType == GameplayActionType.isolate || CurrentActionType == GameplayActionType.tutorial_isolate; }}
        public bool IsReadGame { get { return CurrentActionType == GameplayActionType.read; } }
        public bool IsBuildGame { get { return CurrentActionType == GameplayActionType.build || CurrentActionType == GameplayActionType.tutorial_build; } }

        public int RoundsWithoutBonus
        {
            get
            {
                // Only rounds whose action is exactly bonus_card are left out of the count.
                int result = 0;

                foreach(var round in _currentLevelDataPayload.Rounds)
                {
                    if (round.Action != GameplayActionType.bonus_card)
                        result++;
                }

                return result;
            }
        }

        /// <summary>
        /// These match on the enum name's text, so any action whose name contains "tutorial" or
        /// "bonus" counts.
        /// </summary>
        public bool IsTutorialRound { get { return CurrentActionType.ToString().Contains("tutorial"); } }
        public bool IsBonusRound { get { return CurrentActionType.ToString().Contains("bonus"); } }

      
        public int NumOfTilesNeededThisRound()
        {
            var numTiles = 0;

            // Read rounds always need one tile. Otherwise the count is the number of non-empty
            // correct groups, so "ship" gives 3 and "go" gives 2.
            if (CurrentActionType == GameplayActionType.read)
            {
                return 1;
            }

            foreach (var letter in _correctLetters)
            {
                if (letter != "")
                {
                    numTiles++;
                }
            }

            return numTiles;
        }

        public void ResetForLevel()
        {
            _currentLevelDataPayload = _gameDataService.LevelDataPayload;
            // Starting at -1 makes the first TryProceedToNextRound move to round 0.
            CurrentRoundIndex = -1;

            _tutorialRoundsCountInLevel = 0;
            foreach (var round in _currentLevelDataPayload.Rounds)
            {
                if (round.Action.ToString().Contains("tutorial"))
                    _tutorialRoundsCountInLevel++;
            }
        }

        public void ResetForRound()
        {
            // Needs a valid CurrentRoundIndex, so TryProceedToNextRound must have succeeded at
            // least once since ResetForLevel.
            _currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];

            if (IsIsolateGame)
            {
                // Finds the first case-insensitive match of the isolate letter and maps that
                // character index to a group slot. For example, "i" in "ship" is at index 2, and
                // since "sh" is a double letter the slot becomes 1.
                var index = CurrentCorrectWord.IndexOf(Letter, StringComparison.OrdinalIgnoreCase);
                _boxPosition = PositionMorph(index, CurrentCorrectWord.Substring(0, 2));
            }

            if (IsBonusRound)
            {
                _prefilledLetters = new string[0];
                _correctLetters = new string[0];
            }
            else
            {
                _prefilledLetters = new string[3];
                _correctLetters = new string[3];

                var correctWordCopy = CurrentCorrectWord;

                // Takes two characters when they form a double letter, otherwise one; "chop" gives
                // "ch" and leaves "op".
                var firstLetters = IsDoubleLetter(correctWordCopy.Substring(0, correctWordCopy.Length > 1 ? 2 : 1)) ? correctWordCopy.Substring(0, 2) : correctWordCopy.Substring(0, 1);
                _prefilledLetters[0] = firstLetters;
                correctWordCopy = correctWordCopy.Remove(0, firstLetters.Length);

                // When nothing is left, Substring throws and the slot is set to empty instead, so
                // "go" splits into "g", "o" and "".
                try
                {
                    var middleLetters = IsDoubleLetter(correctWordCopy.Substring(0, correctWordCopy.Length > 1 ? 2 : 1)) ? correctWordCopy.Substring(0, 2) : correctWordCopy.Substring(0, 1);
                    _prefilledLetters[1] = middleLetters;
                    correctWordCopy = correctWordCopy.Remove(0, middleLetters.Length);
                }
                catch
                {
                    _prefilledLetters[1] = "";
                }

                try
                {
                    // Only three groups are kept; characters after the end group are not used.
                    var endLetters = IsDoubleLetter(correctWordCopy.Substring(0, correctWordCopy.Length > 1 ? 2 : 1)) ? correctWordCopy.Substring(0, 2) : correctWordCopy.Substring(0, 1);
                    _prefilledLetters[2] = endLetters;
                }
                catch
                {
                    _prefilledLetters[2] = "";
                }

                // Copying first lets CorrectLetters keep the full split while PrefilledLetters has
                // the box slot emptied.
                _prefilledLetters.CopyTo(_correctLetters, 0);

                _prefilledLetters[_boxPosition] = "";
            }
        }

        /// <summary>
        /// Used for isolate games to morph for word type/length word position to the appropriate isolated letter position
        /// </summary>
        /// <param name="position"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        private static int PositionMorph(int position, string str)
        {
            // Indexes 0 and 1 map directly. Index 2 maps to slot 1 when the first two characters
            // form a double letter and to slot 2 otherwise, so "a" in "that" gives 1. Indexes 3 to
            // 5 map to slot 2, and anything else is logged and returns -1.
            switch (position)
            {
                case 0: 
                    return 0;                
                case 1:
                    return 1;
                case 2:
                    return IsDoubleLetter(str) ? 1 : 2;                
                case 3:
                case 4:
                case 5:
                    return 2;
                default:
                    Debug.Log("the position = " + position + " could not be morphed. Text used = " + str);
                    return -1;
            }
        }

        private static bool IsDoubleLetter(string str)
        {
            // Matches qu, ch, sh, th and any pair of identical characters, all case-sensitively,
            // so "Sh" does not match but "LL" does.
            if (str.Length < 2)
                return false;

            if (str == "qu")
                return true;

            if (str == "ch")
                return true;

            if (str == "sh")
                return true;

            if (str == "th")
                return true;

            if (str[0].ToString() == str[1].ToString())
                return true;

            return false;
        }

        /// <summary>
        /// True while another round remains; index 2 in a 3-round level returns false.
        /// </summary>
        public bool DoesNextRoundExist() { return CurrentRoundIndex+1 < _currentLevelDataPayload.Rounds.Length; }

        public bool TryProceedToNextRound()
        {
            if (!DoesNextRoundExist()) return false;
            CurrentRoundIndex++;
            return true;
        }
    }
}
