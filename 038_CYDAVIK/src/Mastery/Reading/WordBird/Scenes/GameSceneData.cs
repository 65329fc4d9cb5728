/*
 * Holds the entity type name set at construction; GameScene reads it during Setup to choose which
 * entity to create.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;

namespace CYDAVIK.Mastery.Reading.WordBird.Scenes
{
    internal class GameSceneData :  ISceneSettings
    {
        public string EntityTypeName { get; private set; }

        public GameSceneData(string entityTypeName) {
            EntityTypeName = entityTypeName;
        }
    }
}
