/*
 * Immutable scene settings holding only the name of the entity type that a scene creates.
 */
using CYDAVIK.GameSdk.V1.Interfaces;

namespace CYDAVIK.Mastery.Reading.SoundBlaster.Scenes
{
    internal class GameSceneData: ISceneSettings
    {
        public GameSceneData(string entityTypeName)
        {
            EntityTypeName = entityTypeName;
        }
        
        public string EntityTypeName { get; private set; }
    }
}
