/*
 * Places a shadow on each update. It casts a ray from the owner along CastDirection and puts the
 * shadow at the nearest hit's height, directly under the owner. It turns the shadow with the
 * owner's yaw and scales it by the owner's height above the hit and its tilt on x and z.
 * Transparency then follows height, fading toward OffColor as the owner rises. FindPosition must
 * run before FindScale, which reads the stored hit, and FindScale before the transparency step,
 * which reads the stored distance. OnReady must precede setting ShadowTransform, which reads the
 * cached data.
 */
using System;
using CYDAVIK.Mastery.Reading.UpdateLoop;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.SpruceMVC.Unity.Core.Injection;
using CYDAVIK.SpruceMVC.Unity.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Shadows
{
    public class ShadowView : View<IShadowModel>, IShadowView
    {
        #region Fields

        private ShadowViewData _data;

        private Transform _shadowTransform;
        
        private Vector3 _defaultShadowRotation;

        /// <summary>
        /// ~0 means all layers; OnReady narrows this to all layers except IgnoreLayers.
        /// </summary>
        private int _raycastLayerMask = ~0;
        private RaycastHit[] _raycastHits;

        private Material _shadowMaterial;

        private RaycastHit _lastRaycastHit;
        private float _lastShadowDistance;

        private Vector3 _defaultOwnerRotation;
        private float _verticalDefaultScale;
        private float _verticalMaxScale;
        
        #endregion
        
        #region Properties
        
        [InjectReference]
        public Transform Transform { get; private set; }

        [InjectReference]
        public IUnityLifeCycleComponent LifeCycleComponent { get; private set; }
        
        
        public Transform ShadowTransform
        {
            get => _shadowTransform;
            set => SetShadowTransform(value);
        }

        #endregion
        
        #region Event Handlers

        public override void OnReady()
        {
            base.OnReady();

            _data = Model.ViewData;
            _verticalDefaultScale = _data.ShadowHeight;
            _defaultShadowRotation = _data.DefaultShadowRotation;
            // Fixed five-slot buffer, reused every cast; any hits beyond five are dropped.
            _raycastHits = new RaycastHit[5];
            // Vertical scale shrinks or grows by the same ratio as x. With the factory fallback,
            // 0.3 * (0.1 / 0.5) gives 0.06.
            _verticalMaxScale = _verticalDefaultScale * (_data.MaxScale.x / _data.StandardScale.x);
            _raycastLayerMask = ~LayerMask.GetMask(Model.ViewData.IgnoreLayers);
        }
        
        private void SetShadowTransform(Transform transform)
        {
            _shadowTransform = transform;
            _shadowMaterial = TransformUtilities.GetComponentInChild<Renderer>(ShadowTransform, _data.RendererPath, true).material;
            // The owner's rotation at attach time becomes the baseline that FindScale measures
            // tilt against.
            _defaultOwnerRotation = Transform.rotation.eulerAngles;
        }

        #endregion
        
        public void Update()
        {
            ShadowTransform.position = FindPosition();
            ShadowTransform.rotation = FindRotation();
            ShadowTransform.localScale = FindScale();

            // Example: a height of 0.05 with MaxDistance 0.1 gives 0.45, so the tint sits 45% of
            // the way toward OffColor. The value reaches 1 only once height is at least
            // MaxDistance / 0.9.
            var transparency = (_lastShadowDistance * 0.9f) / _data.MaxDistance;
            transparency = Mathf.Clamp01(transparency);
            SetTransparency(transparency);
        }

        private Quaternion FindRotation()
        {
            var yRotation = Transform.rotation.eulerAngles.y;
            // Keeps only the owner's yaw; pitch and roll come from the data.
            return Quaternion.Euler(_defaultShadowRotation.x, yRotation, _defaultShadowRotation.z);
        }

        public void SetTransparency(float transparency)
        {
            // OnColor carries DefaultShadowAlpha and OffColor has alpha 0, so 0 is the darkest
            // tint and 1 is invisible.
            _shadowMaterial.SetColor("_TintColor", Color.Lerp(_data.OnColor, _data.OffColor, transparency));
        }

        private Vector3 FindPosition()
        {
            var ownerPosition = Transform.position;
            var raycasts = Raycast();

            // RaycastNonAlloc does not sort by distance, so the loop picks the nearest hit. It
            // stops at the first cleared slot. With no hits, slot 0 is a default hit at the
            // origin, so the shadow drops to y 0 plus the offset.
            int lowestIndex = 0;
            float lowestDistance = 1000000;
            for (int i = 0; i < raycasts.Length; i++)
            {
                if (raycasts[i].transform == null) break;
                if (raycasts[i].distance < lowestDistance)
                {
                    lowestIndex = i;
                    lowestDistance = raycasts[i].distance;
                }
            }

            _lastRaycastHit = raycasts[lowestIndex];
            return new Vector3(ownerPosition.x, _lastRaycastHit.point.y, ownerPosition.z) + _data.RaycastHitShadowOffset;
        }

        /// <summary>
        /// Maps a non-negative angle difference in degrees to a tilt from 0 to 1. 0 gives 0, 90
        /// gives 1, 135 becomes -45 and gives 0.5, and 180 gives 0 again.
        /// </summary>
        private static float GetPercentileAngle(float j)
        {
            while (j > 90.0f)
                j -= 180.0f;
            j = Mathf.Abs(j);
            return j / 90.0f;
        }

        private Vector3 FindScale()
        {
            // This is the owner's height above the hit point, not the ray length.
            _lastShadowDistance = Transform.position.y - _lastRaycastHit.point.y;
            var percentile = _lastShadowDistance / _data.MaxDistance;
            percentile = Mathf.Clamp01(percentile);
            Vector3 newScale = Vector3.Lerp(_data.StandardScale, _data.MaxScale, percentile);
            float verticalScale = Mathf.Lerp(_verticalDefaultScale, _verticalMaxScale, percentile);
            // Tilt about x blends the z scale toward the vertical scale. Tilt about z then blends
            // the x scale the same way.
            float xScale = GetPercentileAngle(Math.Abs(_defaultOwnerRotation.x - Transform.rotation.eulerAngles.x));
            float zScale = Mathf.Lerp(newScale.z, verticalScale, xScale);
            xScale = GetPercentileAngle(Math.Abs(_defaultOwnerRotation.z - Transform.rotation.eulerAngles.z));
            float yScale = Mathf.Lerp(newScale.x, verticalScale, xScale);

            // The y scale stays fixed at 1.
            var updatedVector = new Vector3(yScale, 1, zScale);
            
            return updatedVector;
        }

        public RaycastHit[] Raycast()
        {
            Array.Clear(_raycastHits, 0, 5);
            // The range is ten times MaxDistance, so far surfaces still place the shadow while
            // scale and transparency are already clamped.
            Physics.RaycastNonAlloc(Transform.position + _data.RaycastSourceOffset, _data.CastDirection, _raycastHits, _data.MaxDistance * 10f, _raycastLayerMask);
            return _raycastHits;
        }
    }
}
