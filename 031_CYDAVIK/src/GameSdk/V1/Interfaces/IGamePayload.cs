/*
 * Data form of a game: bootstrap type names, design size, format, dynamic settings with their type
 * name, a game type name and scene payloads. Getters return the Types and a settings object, and
 * find a scene payload by name.
 */
using System;
using CYDAVIK.JsonServices.V1.Interfaces;
using Newtonsoft.Json;

namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IGamePayload {
        string[] BootstrapTypes { get; set; }
        int DesignSizeX { get; set; }
        int DesignSizeY { get; set; }
        string GameFormat { get; set; }
        IDynamicObject GameSettings { get; set; }
        string GameSettingsType { get; set; }
        string GameType { get; set; }
        IScenePayload[] Scenes { get; set; }

        IGameSettings GetGameSettings();
        
        Type GetGameType();
        
        IScenePayload GetScenePayload(string sceneName);
        
        Type GetSettingsType();
    }
}
