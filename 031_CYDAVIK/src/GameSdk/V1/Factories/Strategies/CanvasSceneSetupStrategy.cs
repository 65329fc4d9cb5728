/*
 * Makes the scene root a UI GameObject whose RectTransform fills its parent, with anchors at the
 * corners and zero offsets; the game and payload are not used.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.GameSdk.V1.Factories.Strategies
{
    public class CanvasSceneSetupStrategy : ISceneSetupStrategy
    {
        public GameObject Setup(IGame game, IScenePayload scenePayload)
        {
            var gameObject = new GameObject("Scene", typeof(RectTransform));

            var rt = gameObject.GetComponent<RectTransform>();

            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;

            return gameObject;
        }
    }
}
