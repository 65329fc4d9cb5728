/*
 * Holds read-only settings for one shadow's placement, scaling and tint. ShadowFactory builds them
 * from JSON text or from its fallback values. The constructor turns the two hex color strings into
 * colors and overrides their alpha. That gives the view a visible tint and a fully transparent one
 * to lerp between.
 */
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Mastery.Reading.Utilities;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public class ShadowViewData
    {
        public Vector3 CastDirection { get; private set; }
        public float MaxDistance { get; private set; }
        public Vector3 StandardScale { get; private set; }
        public Vector3 MaxScale { get; private set; }
        public Vector3 RaycastSourceOffset { get; private set; }
        public Vector3 RaycastHitShadowOffset { get; private set; }
        public Vector3 DefaultShadowRotation { get; private set; }
        /// <summary>
        /// Becomes OnColor's alpha, the darkest the shadow ever gets.
        /// </summary>
        public float DefaultShadowAlpha { get; private set; }
        public Color OnColor { get; private set; }
        public Color OffColor { get; private set; }
        /// <summary>
        /// The view's vertical scale at standard size; scale at MaxScale is derived from it.
        /// </summary>
        public float ShadowHeight { get; private set; }
        public string RendererPath { get; private set; }
        public UpdateType UpdateType { get; private set; }
        /// <summary>
        /// Layer names that the view's raycast skips.
        /// </summary>
        public string[] IgnoreLayers { get; private set; }

        public ShadowViewData(Vector3 castDirection, float maxDistance, Vector3 standardScale, Vector3 maxScale,
                              Vector3 raycastSourceOffset, Vector3 raycastHitShadowOffset, Vector3 defaultShadowRotation,
                              float defaultShadowAlpha, string onColorHtmlString, string offColorHtmlString, float shadowHeight, string rendererPath,
                              UpdateType updateType, string[] ignoreLayers)
        {
            CastDirection = castDirection;
            MaxDistance = maxDistance;
            StandardScale = standardScale;
            MaxScale = maxScale;
            RaycastSourceOffset = raycastSourceOffset;
            RaycastHitShadowOffset = raycastHitShadowOffset;
            DefaultShadowRotation = defaultShadowRotation;
            DefaultShadowAlpha = defaultShadowAlpha;
            OnColor = ColorUtilities.GetColorFromHexCode(onColorHtmlString);
            OffColor = ColorUtilities.GetColorFromHexCode(offColorHtmlString);
            // Any alpha in the hex strings is overridden here: OnColor gets DefaultShadowAlpha
            // (0.35 in the fallback) and OffColor gets 0, so transparency 1 hides the shadow.
            OnColor = new Color(OnColor.r, OnColor.g, OnColor.b, DefaultShadowAlpha);
            OffColor = new Color(OffColor.r, OffColor.g, OffColor.b, 0.0f);
            ShadowHeight = shadowHeight;
            RendererPath = rendererPath;
            UpdateType = updateType;
            IgnoreLayers = ignoreLayers;
        }
    }
}
