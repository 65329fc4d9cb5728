/*
 * Scene variant whose settings are a concrete ISceneSettings type T.
 */
namespace CYDAVIK.GameSdk.V1.Interfaces {
    public interface IScene<T> : IScene where T : ISceneSettings {
        T SceneSettings { get; set; }

        void SetSettings(T sceneSettings);
    }
}
