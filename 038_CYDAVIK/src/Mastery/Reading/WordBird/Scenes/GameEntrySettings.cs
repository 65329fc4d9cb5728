/*
 * Carries three strings for the game entry, an audio mixer format, a home scene and a game-data
 * path, set once by the constructor and exposed read-only through IEntityComponentSettings.
 */
using System;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CYDAVIK.Mastery.Reading.WordBird.Scenes
{
    internal class GameEntrySettings : IEntityComponentSettings
    {

        #region Interface
        public string AudioMixerFormat { get; private set; }
        
        public string HomeScene { get; private set; }

        public string GameDataPath { get; private set; }
        #endregion

        
        /// <summary>
        /// Initializes a new settings. 
        /// </summary>
        public GameEntrySettings(string audioMixerFormat,
            string homeScene,
            string gameDataPath) {
            AudioMixerFormat = audioMixerFormat;
            HomeScene = homeScene;
            GameDataPath = gameDataPath;
        }
    }
}
