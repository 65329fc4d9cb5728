/*
 * Creates and holds the current round and hands out tile colors. StartNewRound picks a round class
 * from the payload's action, gives it the next unused tile color, injects it, stores the payload
 * and calls its Setup; PlayRound then runs that round. Colors come from a shuffled copy of the
 * active tileset's list. They are drawn without repeats until the list runs out, then refilled.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.GameData;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay.Actions;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Inactivity;
using CYDAVIK.Promises.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay
{
    internal class WordBirdRoundManager : IWordBirdRoundManager
    {
        [Inject] private IInjector _injector;
        [Inject] private IWordBirdInactivityService _inactivityService;
        [Inject] private IWordBirdTileAssetManager _tileAssetManager;
        [Inject] private ITilesetService _tilesetService;
        
        /**
         * Listing of all available tile colors
         */
        private List<string> _tileMaterialNames = new List<string>();
        
        /**
         * Index of the round that is currently being played.
         */
        private int _currentRoundIndex;
        
        /**
         * The round that is currently being played.
         */
        private IWordBirdRound _currentRound;

        /**
         * Cached round data from the last round played.
         */
        private RoundDataPayload _currentRoundData;
        
        /**
         * The name of the tile material that is currently being used.
         */
        private string _currentRoundTileMaterialName;
        
        public void SetupTileColorsForBirdHouseConfiguration(TilesetEnum tileset)
        {
            // Copied before shuffling so the list held by the tile asset manager keeps its order
            // and is not emptied by RemoveAt below.
            _tileMaterialNames = new List<string>(_tileAssetManager.GetTileColorsForBirdHouseConfiguration(tileset));
            _tileMaterialNames.Shuffle();
        }

        public void StartNewRound(RoundDataPayload data)
        {
            switch (data.Action)
            {
                case GameplayActionType.isolate:
                    _currentRound = new WordBirdRoundIsolate();
                    break;
                case GameplayActionType.tutorial_isolate:
                    _currentRound = new WordBirdRoundIsolateTutorial();
                    break;
                case GameplayActionType.build:
                    _currentRound = new WordBirdRoundBuildAWord();
                    break;
                case GameplayActionType.tutorial_build:
                    _currentRound = new WordBirdRoundBuildAWordTutorial();
                    break;
                case GameplayActionType.read:
                    _currentRound = new WordBirdRoundBoss();
                    break;
                case GameplayActionType.bonus_card:
                    _currentRound = new WordBirdRoundBonusCard();
                    break;
                // Any other action falls back to a bonus card round.
                default:
                    _currentRound = new WordBirdRoundBonusCard();
                    break;
            }
            
            // Ensure tile material names are setup before popping the next material name.
            if (_tileMaterialNames.Count == 0)
            {
                // Refill happens only when the list is empty: with colors A, B and C, three tiled
                // rounds take all three and the fourth reshuffles the full list.
                SetupTileColorsForBirdHouseConfiguration(_tilesetService.ActiveTileset);
            }

            // We will not be using tiles for the bonus card round.
            if (data.Action != GameplayActionType.bonus_card)
            {
                // Bonus card rounds take no color, so the previous round's color name stays in
                // _currentRoundTileMaterialName.
                _currentRoundTileMaterialName = _tileMaterialNames[0];
                _tileMaterialNames.RemoveAt(0);
            }
            
            // Injection and the payload come before Setup, so the round's Setup can use injected
            // services and GetCurrentRoundData, which CreateAnimalLetter also reads.
            _injector.Inject(_currentRound);
            _currentRoundData = data;
            _currentRound.Setup();
        }

        public IPromise PlayRound()
        {
            return _currentRound.Play();
        }

        public IWordBirdRound GetCurrentRound()
        {
            return _currentRound;
        }

        public RoundDataPayload GetCurrentRoundData()
        {
            return _currentRoundData;
        }

        public int CurrentRoundIndex
        {
            get => _currentRoundIndex;
            // Only stored here; StartNewRound does not advance it.
            set => _currentRoundIndex = value;
        }

        public string CurrentRoundTileMaterialName => _currentRoundTileMaterialName;

        /// <summary>
        /// Returns the live list, so changes made by a caller alter the colors future rounds draw.
        /// </summary>
        public List<string> GetRemainingTileMaterialList => _tileMaterialNames;
        
        public void TogglePause(bool active)
        {
            // Before the first StartNewRound there is no round, and pausing is ignored.
            if (_currentRound != null)
            {
                _inactivityService.PauseTimer(active);
            }
        }
    }
}
