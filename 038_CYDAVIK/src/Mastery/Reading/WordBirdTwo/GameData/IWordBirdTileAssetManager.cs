/*
 * Declares the tile asset manager. It is given an animal letters container and bird house tile
 * colour JSON. It then creates animal letters under a parent transform, with an optional scale
 * override that defaults to 0, checks whether a letter exists and returns colour names for a
 * tileset. It also takes tile setup data for no-jump phoneme animations and plays one for a tile
 * as a promise.
 */
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.WordBirdTwo.BirdHouse;
using CYDAVIK.Mastery.Reading.WordBirdTwo.Timeline;
using CYDAVIK.Promises.V1.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.WordBirdTwo.GameData
{
    internal interface IWordBirdTileAssetManager
    {
        void SetupAnimalLettersContainer(AnimalLettersContainer animalLettersContainer);
        AnimalLetter CreateAnimalLetter(string letter, Transform parent, float overrideScale = 0);
        void SetupBirdHouseSpecificTileColorData(string json);
        List<string> GetTileColorsForBirdHouseConfiguration(TilesetEnum tileset);
        bool AnimalLetterExists(string letter);
        
        // New Timeline Work
        void SetupNoJumpTilePhonemeAnimationData(TileSetupInfo tileSetupInfo);
        IPromise PlayNoJumpTilePhonemeAnimation(ITileController tileController, string phoneme);
    }
}
