/*
 * Builds the game root as a full-screen, screen-space overlay UI canvas. Its RectTransform is
 * stretched to the parent on every side with zero offsets. The CanvasScaler scales with screen
 * size against the payload's design size, e.g. DesignSizeX 1080 and DesignSizeY 1920 become a
 * reference resolution of 1080 by 1920, matched by width or height.
 */
using CYDAVIK.GameSdk.V1.Interfaces;
using UnityEngine;
using UnityEngine.UI;

namespace CYDAVIK.GameSdk.V1.Factories.Strategies
{
    public class CanvasGameSetupStrategy : IGameSetupStrategy
    {
        public GameObject Setup(IGamePayload gamePayload)
        {
            var gameObject = new GameObject("Game",
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(RectTransform),
                typeof(GraphicRaycaster));

            var rt = gameObject.GetComponent<RectTransform>();

            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.offsetMin = Vector2.zero;
            rt.offsetMax = Vector2.zero;
            
            Canvas canvas = gameObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            CanvasScaler scaler = gameObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            scaler.referenceResolution = new Vector2(gamePayload.DesignSizeX, gamePayload.DesignSizeY);

            return gameObject;
        }
    }
}
