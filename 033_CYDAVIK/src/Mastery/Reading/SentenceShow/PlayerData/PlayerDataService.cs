/*
 * Tracks the player's progress through one level of sentence rounds and derives each round's words
 * from the level data held by the injected game data service. ResetForLevel copies that level data
 * without an opening "intro" round and sets the round index to -1. TryProceedToNextRound then
 * advances the index and ResetForRound loads the round at it, so the round-level properties need
 * that pair to have run once. The tile words, answer words, sentence format and punctuation are
 * recomputed from the current round's correct answer on every read.
 */
using UnityEngine;

using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.SentenceShow.GameData;

namespace CYDAVIK.Mastery.Reading.SentenceShow.PlayerData
{
	/// <summary>
	/// Stores data relavent to the current state of our player
	/// </summary>
	internal class PlayerDataService : IPlayerDataService
	{
        [Inject] private IGameDataService _gameDataService;

        private LevelDataPayload _currentLevelDataPayload;
        private RoundDataPayload _currentRoundDataPayload;

		private string _unmodifiedSentence;

		/// <summary>
		/// Counts rounds in the trimmed copy, so an intro round is not included.
		/// </summary>
		public int RoundsCountInLevel => _currentLevelDataPayload.Rounds.Length;

		public int CurrentRoundIndex { get; private set; }

		public string[] TileWords => CombineWordsAndDistractors();

		public string[] CorrectAnswer => SplitSentence();

		public string[] Distractors => _currentRoundDataPayload.Distractors;

        public string SentenceFormat => GetSentenceFormat();

		public string Punctuation => GetPunctuation();

		private int _roundsPassed	= 0;

		public int RoundsPassed
		{
			get => _roundsPassed;
			set => _roundsPassed = value;
		}

		private int _roundsToPass	= 4;

		public int RoundsToPass
		{
			get => _roundsToPass;
		}

		public string Action => _currentRoundDataPayload.Action;

		/// <summary>
		/// Reads round 0 of the untrimmed level data, so when the level opens with an intro this is
		/// the intro round's Module.
		/// </summary>
		public string Module => _gameDataService.LevelDataPayload.Rounds[0].Module;

		public string Sentence => _unmodifiedSentence;

		public int PictureOffset { get; private set; }

		public void ResetForLevel()
		{
			// Always takes round 1 of the untrimmed data, whether or not round 0 is an intro, so
			// the level data needs at least two rounds.
			_unmodifiedSentence = _gameDataService.LevelDataPayload.Rounds[1].CorrectAnswer;

			var roundDataPayload = new System.Collections.Generic.List<RoundDataPayload>();

			// Example: rounds [intro, A, B] become [A, B], and PictureOffset becomes 1 unless the
			// level type contains "boss" in any letter case.
			if( _gameDataService.LevelDataPayload.Rounds[0].Action == "intro" )
			{
				if( !_gameDataService.LevelType.ToLower().Contains( "boss" ) )
				{
					PictureOffset = 1;
				}

				for (int i = 1; i < _gameDataService.LevelDataPayload.Rounds.Length; i++)
				{
					roundDataPayload.Add( _gameDataService.LevelDataPayload.Rounds[i] );
				}

				_currentLevelDataPayload = new LevelDataPayload( roundDataPayload.ToArray() );

			} else
            {
				PictureOffset = 0;
				_currentLevelDataPayload = _gameDataService.LevelDataPayload;
			}

			// -1 means no round is loaded yet. The first TryProceedToNextRound moves the index to
			// 0 before ResetForRound reads it.
			CurrentRoundIndex = -1;
		}

		public void SetRoundsToPass( bool bossLevel )
		{
			// Runs only while the index is -1 or 0, so the pass target is settled at the start of
			// a level and kept for later rounds.
			if( CurrentRoundIndex > 0 )
			{
				return;
			}

			if (Action == "tutorial")
			{
				_roundsToPass = 4;
			}
			else if (Action != "tutorial")
			{
				if (bossLevel == true)
					_roundsToPass = 5;
				else
					_roundsToPass = 4;
			}
		}

		private string[] SplitSentence()
		{
			// Example: "the cat sat." becomes ["The", "cat", "sat"], with end marks removed and
			// the first letter capitalised.
			string answer = _currentRoundDataPayload.CorrectAnswer.Replace(".", "").Replace("!", "").Replace("?", "");
			string[] sentenceSplit = answer.Split(' ');

			string capitalizeFirst = sentenceSplit[0].ToCharArray()[0].ToString().ToUpper() + sentenceSplit[0].Substring(1);
			sentenceSplit[0] = capitalizeFirst;

			return sentenceSplit;
		}

		public string[] SplitSentenceWithPunctuation()
		{
			return _currentRoundDataPayload.CorrectAnswer.Split(' ');
		}

		private string GetSentenceFormat()
		{
            // Example: "The cat sat!" gives "the_cat_sat".
            return _currentRoundDataPayload.CorrectAnswer.Replace(".", "").Replace("!", "").Replace("?", "").Replace(' ', '_').ToLower();
		}

		/// <summary>
		/// Tile words come first and distractors after them, each group in its stored order.
		/// </summary>
		private string[] CombineWordsAndDistractors()
		{
			var tileWords = _currentRoundDataPayload.TileWords;
			var distractors = _currentRoundDataPayload.Distractors;
			var returnArray = new System.Collections.Generic.List<string>();

			foreach( var word in tileWords ) {
                returnArray.Add( word );
			}

            foreach( var distractor in distractors ) {
                returnArray.Add( distractor );
			}

            return returnArray.ToArray();
		}

		private string GetPunctuation()
		{
			var charArray = _currentRoundDataPayload.CorrectAnswer.ToCharArray();

			// Returns the last character whatever it is, for example "!" for "The cat sat!". For
			// an answer with no end mark, this is its last letter.
			return charArray[charArray.Length - 1].ToString();
		}

		public void ResetForRound()
		{
			_currentRoundDataPayload = _currentLevelDataPayload.Rounds[CurrentRoundIndex];
		}

		public bool DoesNextRoundExist()
		{
			// Example: with 3 rounds, index 2 has no next round because 2 + 1 >= 3.
			if(CurrentRoundIndex + 1 >= _currentLevelDataPayload.Rounds.Length)
			{
				return false;
			}

			return true;
		}

		public bool TryProceedToNextRound()
		{
			if(!DoesNextRoundExist())
			{
				return false;
			}

			CurrentRoundIndex++;
			Debug.Log(CurrentRoundIndex);

			return true;
		}
	}
}
