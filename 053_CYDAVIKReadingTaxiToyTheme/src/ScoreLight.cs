/*
 * Shows one score light in one of three looks by turning its glow renderer on or off and moving
 * the base map texture offset on both of its materials. Initialize must run before SetState,
 * because SetState works on the materials that Initialize stores.
 */
using UnityEngine;

namespace CYDAVIK.ReadingTaxiToyTheme
{
    /// <summary>
    /// ScoreLight object/component representing an individual light in the score row.
    /// </summary>
    public class ScoreLight : MonoBehaviour
    {
        [SerializeField]
        private Renderer _lightRenderer;

        [SerializeField]
        private Renderer _glowRenderer;

        /// <summary>
        /// Refers to the same shader property as _baseMapProperty; the neutral case uses this ID
        /// and the other cases use the name, with the same effect.
        /// </summary>
        private static readonly int _baseMapID = Shader.PropertyToID("_BaseMap");

        private TaxiToyConstants.LightStates _currentLightState;

        private Material _lightMaterial;

        private Material _glowMaterial;

        private const string _baseMapProperty = "_BaseMap";

        public void Initialize()
        {
            _lightMaterial = _lightRenderer.material;
            _glowMaterial  = _glowRenderer.material;

            // A shader without _BaseMap only logs an error here, and SetState still runs
            // afterwards.
            CheckMaterialProperty(_lightMaterial, _baseMapProperty);
            CheckMaterialProperty(_glowMaterial,  _baseMapProperty);

            SetState(TaxiToyConstants.LightStates.neutral);
        }

        public void SetState(TaxiToyConstants.LightStates state)
        {
            _currentLightState = state;

            // neutral hides the glow and uses offset (0.5, 0.5); ca shows the glow with (0, 0.5);
            // wa shows it with (0, 0). Both materials always get the same offset.
            switch (state)
            {
                case TaxiToyConstants.LightStates.neutral:
                    _glowRenderer.gameObject.SetActive(false);

                    _glowMaterial.SetTextureOffset(_baseMapID, new Vector2(0.5f, 0.5f));
                    _lightMaterial.SetTextureOffset(_baseMapProperty, new Vector2(0.5f, 0.5f));
                    break;
                case TaxiToyConstants.LightStates.ca:
                    _glowRenderer.gameObject.SetActive(true);

                    _glowMaterial.SetTextureOffset(_baseMapProperty, new Vector2(0f, 0.5f));
                    _lightMaterial.SetTextureOffset(_baseMapProperty, new Vector2(0f, 0.5f));
                    break;
                case TaxiToyConstants.LightStates.wa:
                    _glowRenderer.gameObject.SetActive(true);

                    _glowMaterial.SetTextureOffset(_baseMapProperty, new Vector2(0f, 0f));
                    _lightMaterial.SetTextureOffset(_baseMapProperty, new Vector2(0f, 0f));
                    break;
            }
        }

        private void CheckMaterialProperty(Material mat, string property)
        {
            if (!mat.HasProperty(property))
            {
                Debug.LogErrorFormat(gameObject, "Shader property <color=white>{0}</color> not found on shader.", property);
            }
        }
    }
}
