/*
 * Builds animal letters and runs tile phoneme animations using per-round settings. Callers must
 * first supply the letters container, the tile color JSON and the tile setup info through the
 * three setup methods, since later calls read those fields without checks. CreateAnimalLetter
 * reads the current round from the round manager for scale and vertical offset. The color lookup
 * serves the round manager's per-tileset color list.
 */
using System.Collections.Generic;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Gameplay;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal class WordBirdTileAssetManager : IWordBirdTileAssetManager
    {
        [Inject] private IWordBirdRoundManager _roundManager;
        [Inject] private IWaitPromiseService _waitPromiseService;
        
        private AnimalLettersContainer _animalLettersContainer;
        private BirdHouseSpecificTileColorsData _tileColorsData;
        
        /*
         * Asset Data
         */
        private TileSetupInfo _tileSetupInfo;

        public void SetupAnimalLettersContainer(AnimalLettersContainer animalLettersContainer)
        {
            _animalLettersContainer = animalLettersContainer;
        }

        public AnimalLetter CreateAnimalLetter(string letter, Transform parent, float overrideScale = 0f)
        {
            GameObject animalLetter = _animalLettersContainer.CreateAnimalLetterGameObject(letter);
            if (animalLetter != null)
            {
                RoundDataPayload currentRoundData = _roundManager.GetCurrentRoundData();
                
                // Scale
                float scale = currentRoundData.AnimalLetterScale;
                // A round scale of 0 means unset and becomes 1; a positive overrideScale then
                // wins. Round 0 with override 1.2 gives 1.2, and round 0.8 with override 0 gives
                // 0.8.
                if (scale == 0)
                {
                    scale = 1f;
                }

                if (overrideScale > 0f)
                {
                    scale = overrideScale;
                }
                
                // Offset
                float yOffset = currentRoundData.AnimalLetterYOffset;
                
                animalLetter.transform.SetParent(parent);
                // Centers the letter on the parent horizontally and lifts it by the round's
                // offset, which is 0 when the data leaves it out.
                animalLetter.transform.localPosition = new Vector3(0, yOffset, 0);
                animalLetter.transform.localRotation = Quaternion.identity;
                Vector3 localScale = animalLetter.transform.localScale;
                // X and Y get the scale while Z keeps the prefab's own depth scale.
                animalLetter.transform.localScale = new Vector3(scale, scale, localScale.z);
                
                return animalLetter.GetComponent<AnimalLetter>();
            }

            // Null when the container produced no object for the letter, so callers must check the
            // result.
            return null;
        }

        public void SetupBirdHouseSpecificTileColorData(string json)
        {
            _tileColorsData = JsonConvert.DeserializeObject<BirdHouseSpecificTileColorsData>(json);
        }

        public List<string> GetTileColorsForBirdHouseConfiguration(TilesetEnum tileset)
        {
            string tilesetName = tileset.ToString();
            // Keys are the enum member names; a tileset without an entry makes the dictionary
            // indexer throw KeyNotFoundException.
            return _tileColorsData.BirdHouseSpecificTileColorData[tilesetName];
        }
        
        public bool AnimalLetterExists(string letter)
        {
            return _animalLettersContainer.AnimalLetterExists(letter);
        }

        /*
         * Phoneme Tile To Tile Animation Methods
         */
        public void SetupNoJumpTilePhonemeAnimationData(TileSetupInfo tileSetupInfo)
        {
            _tileSetupInfo = tileSetupInfo;
        }

        public IPromise PlayNoJumpTilePhonemeAnimation(ITileController tileController, string phoneme)
        {
            int blendValue = _tileSetupInfo.PhonemeBlendData.GetPhonemeBlendValue(phoneme);

            Animator animator = tileController.View.TileAnimator;
            TileSetupData tileBoardsSetupData = _tileSetupInfo.SetupData;
            // The phoneme's integer blend value is written to the float parameter named in the
            // setup data before the trigger fires, so the triggered state already uses that blend.
            animator.SetFloat(tileBoardsSetupData.BlendParam, blendValue);
            animator.SetTrigger(WordBirdAnimationData.WordBirdTileAnimationTriggers.PhonemesNoJump.ToString());

            // Resolves after a fixed 0.5 from the wait service, not when the animation ends.
            return _waitPromiseService.Run(0.5f);
        }
    }
}
