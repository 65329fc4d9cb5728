/*
 * Fakes a shadow for the helping hand from the hand's position on screen. Each frame, once
 * Initialize has found the main camera, it projects the hand's motion transform to screen space.
 * It places the follower on the hand plus a scaled fixed offset and pushes the shadow outward
 * along curves of the hand's distance from screen center. It then scales the shadow and sets its
 * material alpha from the hand's distance to the top-left corner. Update's order matters, because
 * the scale step computes the distance that the material step reads.
 */
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.HelpingHand
{
    public class HelpingHandShadow : MonoBehaviour
    {
        private Camera _camera;

        /// <summary>
        /// The curve is evaluated at the hand's x measured from center, from -1 to 1. The default
        /// flat curve returns 1 everywhere, giving the full max offset distance.
        /// </summary>
        [Tooltip("Horizontal amount that show is offset based on screen space. Animation curve corresponds to screen space as follows: -1 is left side, 0 is middle, 1 is right side.")]
        [SerializeField]
        private AnimationCurve _horizontalOffset = AnimationCurve.Linear(-1f, 1f, 1f, 1f);

        /// <summary>
        /// The curve is evaluated at the hand's y measured from center, from -1 at the bottom to 1
        /// at the top.
        /// </summary>
        [Tooltip("Horizontal amount that show is offset based on screen space. Animation curve corresponds to screen space as follows: -1 is left side, 0 is middle, 1 is right side.")]
        [SerializeField]
        private AnimationCurve _verticalOffset = AnimationCurve.Linear(-1f, 1f, 1f, 1f);

        [Space]
        [Tooltip("Shadow geometry offset from position behind 'handMotionTransform'. Used to fine tune positioning.")]
        [SerializeField]
        private Vector2 _shadowOffset;

        /// <summary>
        /// The curve results are multiplied by this distance to get the local offset.
        /// </summary>
        [Tooltip("Maximum amount that the shadow will be offset due to simulated light.")]
        [SerializeField]
        private float _maxOffsetDistance;

        [Space]
        [SerializeField]
        private Renderer _shadowRenderer;

        /// <summary>
        /// Shader property id, filled in Start from the property name field below.
        /// </summary>
        private int TintColor;
        private Material _shadowMaterial;

        [SerializeField]
        private string _alphaColorProperty = "_TintColor";

        [Space]
        [SerializeField]
        private Transform _handMotionTransform;
        [SerializeField]
        private Transform _handFollowerTransform;
        [SerializeField]
        private Transform _shadowManipulator;

        [Space]
        [SerializeField]
        private AnimationCurve _scaleFalloff = AnimationCurve.Linear(0f, 1f, 1f, 1.5f);

        /// <summary>
        /// x is the alpha at the top-left corner and y the alpha at a distance of one full screen
        /// diagonal. With the defaults, the shadow fades from 0.25 to 0.1.
        /// </summary>
        [SerializeField]
        private Vector2 _minMaxAlpha = new Vector2(0.25f, 0.1f);

        private Vector2 _resolution;
        private Vector3 _screenSpacePos;
        private Vector2 _normalizedScreenPos;
        private Vector2 _normalizedPosFromCenter;
        private float _normalizePosFromTopLeft;

        private float _diagonalResolution;

        void Start()
        {
            // Start runs before the first Update, so the id is ready before UpdateMaterial reads
            // it.
            TintColor = Shader.PropertyToID(_alphaColorProperty);
        }

        void Update()
        {
            // Nothing moves or changes until Initialize has found a camera.
            if (_camera)
            {
                CalculateScreenSpaceCoordinates();
                // The manipulator is zeroed before the follower moves, then given its real offset
                // in UpdateShadowPosition.
                _shadowManipulator.localPosition = Vector3.zero;
                UpdatePositionForAnimation();

                UpdateShadowPosition();
                UpdateShadowScale();
                UpdateMaterial();
            }
        }

        public void Initialize()
        {
            // Camera.main is looked up once here, not each frame.
            _camera = Camera.main;
            if (!_camera) Debug.LogWarning("No main camera found.");
        }

        private void CalculateScreenSpaceCoordinates()
        {
            _screenSpacePos = _camera.WorldToScreenPoint(_handMotionTransform.position);

            _resolution.x = Screen.width;
            _resolution.y = Screen.height;

            // This runs from 0 to 1 across the screen while the hand is on screen. For example, x
            // 480 on a screen 1920 wide gives 0.25.
            _normalizedScreenPos = new Vector2(_screenSpacePos.x / _resolution.x, _screenSpacePos.y / _resolution.y);

            _diagonalResolution = Mathf.Sqrt(Mathf.Pow(_resolution.x, 2) + Mathf.Pow(_resolution.y, 2));
            // Maps 0 to 1 onto -1 to 1, so the 0.25 above becomes -0.5.
            _normalizedPosFromCenter = new Vector2(2 * (_normalizedScreenPos.x - .5f), 2 * (_normalizedScreenPos.y - 0.5f));
        }

        private void UpdatePositionForAnimation()
        {
            var worldPos = _handMotionTransform.position;
            float scale = transform.localScale.x;

            // The offset scales with this object's x scale, and z keeps the follower's own depth.
            _handFollowerTransform.position = new Vector3(worldPos.x + (_shadowOffset.x * scale), worldPos.y + (_shadowOffset.y * scale), _handFollowerTransform.position.z);
        }

        private void UpdateMaterial()
        {
            if (!_shadowMaterial)
            {
                // Renderer.material gives this renderer its own material instance, so tint changes
                // do not reach the shared material. It is fetched only once.
                _shadowMaterial = _shadowRenderer.material;
            }

            // This uses the distance that UpdateShadowScale computed earlier in the same frame.
            // With the defaults, a hand halfway along the diagonal gets alpha 0.175.
            float alpha = Mathf.Lerp(_minMaxAlpha.x, _minMaxAlpha.y, _normalizePosFromTopLeft);

            // Only alpha is replaced. The tint's red, green and blue are kept.
            var color = _shadowMaterial.GetColor(TintColor);
            _shadowMaterial.SetColor(TintColor, new Color(color.r, color.g, color.b, alpha));
        }

        private void UpdateShadowPosition()
        {
            // calculate shadow offset
            Vector2 offset;
            // Curve output is multiplied by the max distance. With the default curves, the shadow
            // sits _maxOffsetDistance right and up wherever the hand is.
            offset.x = _horizontalOffset.Evaluate(_normalizedPosFromCenter.x) * _maxOffsetDistance;
            offset.y = _verticalOffset.Evaluate(_normalizedPosFromCenter.y) * _maxOffsetDistance;

            // apply shadow offset
            _shadowManipulator.localPosition = new Vector3(offset.x, offset.y, 0);
        }

        private void UpdateShadowScale()
        {
            // Screen y grows upward, so height minus y measures from the top. The result is the
            // pixel distance from the top-left corner.
            var denom = Mathf.Sqrt(Mathf.Pow(_screenSpacePos.x, 2) + Mathf.Pow(_resolution.y - _screenSpacePos.y, 2));

            // A 1920 by 1080 screen has a diagonal of about 2203, so a hand at the center, about
            // 1101 from the corner, gives 0.5.
            _normalizePosFromTopLeft = denom / _diagonalResolution;

            // update scale
            float scale = _scaleFalloff.Evaluate(_normalizePosFromTopLeft);
            // With the default falloff, the scale is 1 at the corner and 1.5 at a full diagonal,
            // so the screen center gives 1.25.
            _shadowManipulator.localScale = new Vector3(scale, scale, 1);
        }
    }
}
