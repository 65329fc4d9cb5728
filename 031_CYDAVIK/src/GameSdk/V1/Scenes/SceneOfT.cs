/*
 * Scene whose settings have a known type T, and which gives itself a stretched RectTransform
 * during Setup if it lacks one.
 */
namespace CYDAVIK.GameSdk.V1.Scenes
{
    using Interfaces;
    using UnityEngine;

    public class Scene<T> : Scene, IScene<T> where T : ISceneSettings
    {
        public T SceneSettings { get; set; }

        public override void SetSettings(ISceneSettings sceneSettings)
        {
            // The cast throws if the settings are not a T.
            SetSettings((T)sceneSettings);
        }

        public void SetSettings(T sceneSettings)
        {
            SceneSettings = sceneSettings;
        }

        public override void Setup()
        {
            base.Setup();

            // The RectTransform is added only when missing; its anchors span 0 to 1 with zero
            // offsets, so it fills its parent.
            if (!GetComponent<RectTransform>())
            {
                var rectTransform = GameObject.AddComponent<RectTransform>();
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }
        }
    }
}
