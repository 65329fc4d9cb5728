using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.Reading.TilesService.Data;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using CYDAVIK.Mastery.MasteryURPCompatibleCustomShaders;
using System;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Reading.TilesService.Services
{
    /// <summary>
    /// Tile component: owns per-instance copies of its face and back materials, drives the
    /// Animator, and toggles shader effects on the front face material.
    /// </summary>
    public class Tile : MonoBehaviour, ITile
    {
        [SerializeField] private TileColorMaterialsScriptableObject _tileColorMaterials;
        [SerializeField] private Animator _animator;
        [SerializeField] private TextMeshPro _textMP;
        [SerializeField] private SkinnedMeshRenderer _renderer;
        [SerializeField] private Transform _scaleRoot;
        [SerializeField] private Material _tokenMaterialFront;
        [SerializeField] private Material _tokenMaterialBack;
        [SerializeField] private TextMeshPro _backTextMeshPro;
        [SerializeField] private Transform _backTransformAttachPoint;
        [SerializeField] private VisualOutliner _visualOutliner;

        private TileData _tileData;
        private Material _faceMaterial;
        private Material _backMaterial;
        private float _blendValue;

        private const float MillisecondsInSecond = 1000f;

        private const string PhonemeAnimationTrigger = "Phonemes";
        private const string PhonemeNoJumpAnimationTrigger = "PhonemesNoJump";
        private const string WordAnimationTrigger = "Word";
        private const string PhonemeBlendKey = "Blend";
        private const float SayWordBlendValue = 4f;

        /// <summary>
        /// These shader properties are booleans stored as floats; they are set to 1 or 0 and read
        /// back with a tolerance check.
        /// </summary>
        private const string OutlineShaderPropertyName = "Boolean_be56ced7338e4c919bf54108fbe3abfb";
        private const string GleamShaderPropertyName = "Boolean_e1ea872b86794f31b390b93502f01149";
        private const string GlowShaderPropertyName = "Boolean_b0b4a33801f64617b299c577d7c9006a";
        private const string GlowPulseShaderPropertyName = "Boolean_98a071500e9b43cf8c3ce42d05f5ddf1";

        private const string GleamScaleFactorShaderPropertyName = "Vector1_d45351646e5b40e98ff0da4b075aa703";
        private const float GleamScaleBaseFactor = 10f;

        private const float TrueFloatValue = 1f;
        private const float FalseFloatValue = 0f;
        /// <summary>
        /// Reads within 0.1 of 1 count as on, so a value such as 0.95 still reports true.
        /// </summary>
        private const float FloatTolerance = .1f;
        private const float MinScaleAverage = .001f;
        private const float MinGleamScale = .001f;
        private const float MaxGleamScale = 12f;

        private const string OutlinePowerShaderPropertyName = "Vector1_f4ac323d85f3410dab03dab331473a86";

        private TilesAnimationType _currentAnimationType;
        private int _animationPlayId;

        /// <summary>
        /// Order matters: the Text setter writes into _tileData, so _tileData must be assigned
        /// first, and SetTileColor must create _faceMaterial before SetScaleRoot writes shader
        /// floats to it.
        /// </summary>
        void ITile.Init(TileData tileData)
        {
                _tileData = tileData;
               Text = _tileData.Text;
            _blendValue = PhonemeSettings.GetAnimationBlendValue(_tileData.PhonemeType);
            SetTileColor();
            SetScaleRoot(_tileData.Scale);
            // Layer 1 is the phoneme layer; it stays off until an animation that uses phonemes
            // turns it on.
            _animator.SetLayerWeight(1, 0);
        }


        /// <summary>
        /// Gets or sets the Text property.
        /// </summary>
        public string Text
        {
            get => _textMP.text;
            set
            {
                // Keeps the stored tile data in step with the displayed text.
                _tileData.Text = value;
                _textMP.text = value;
            }
        }

        /// <summary>
        /// Returns the Size property.
        /// </summary>
        public TileSize Size => _tileData.TileSize;

        /// <summary>
        /// Returns the GameObject property.
        /// </summary>
        public GameObject GameObject => gameObject;

        /// <summary>
        /// Returns the CurrentPhoneme property.
        /// </summary>
        public PhonemeType CurrentPhoneme => _tileData.PhonemeType;

        /// <summary>
        /// Returns the CurrentAnimationType property  -- not truly accurate, doesn't mean that the current is playing - but the last one played.
        /// </summary>
        public TilesAnimationType CurrentAnimationType
        {
            get => _currentAnimationType;
            private set => _currentAnimationType = value;
        }

        /// <summary>
        /// Gets or sets the Color of the tile.
        /// </summary>
        public TileMaterialColor Color
        {
            get => _tileData.TileMaterialColor;
            set
            {
                // Skipping an unchanged colour avoids destroying and recloning both materials for
                // nothing.
                if (_tileData.TileMaterialColor != value)
                {
                    _tileData.TileMaterialColor = value;
                    SetTileColor();
                }
            }
        }

        /// <summary>
        /// Builds fresh material instances for slots 0 (face) and 1 (back) and writes the array
        /// back to the renderer. Any shader flags set on the old face material, such as outline or
        /// gleam, are lost because the clone comes from the source asset.
        /// </summary>
        private void SetTileColor()
        {
            // Reading Renderer.materials returns instanced copies, and the changed array only
            // takes effect once it is assigned back.
            var sharedMaterials = _renderer.materials;
            // With fewer than two slots, neither the face nor the back can be set, so the colour
            // is left unchanged.
            if (sharedMaterials.Length >= 2)
            {
                // Animal tokens use separate front and back materials; every other colour uses the
                // same material on both sides.
                if (_tileData.TileMaterialColor == TileMaterialColor.AnimalToken)
                {
                    sharedMaterials[0] = UpdateMaterial(_tokenMaterialFront, ref _faceMaterial);
                    sharedMaterials[1] = UpdateMaterial(_tokenMaterialBack, ref _backMaterial);
                }
                else
                {
                    Material colorMaterial = GetColorMaterial(_tileData.TileMaterialColor);
                    sharedMaterials[0] = UpdateMaterial(colorMaterial, ref _faceMaterial);
                    sharedMaterials[1] = UpdateMaterial(colorMaterial, ref _backMaterial);
                }
                _renderer.materials = sharedMaterials;
            }
            else
            {
                Debug.LogError("There was an error cloning materials.  Color will not work.");
            }
        }

        /// <summary>
        /// Destroys the previous clone before replacing it, so repeated colour changes do not leak
        /// material instances. The ref field always ends up pointing at the new clone.
        /// </summary>
        private Material UpdateMaterial(Material material, ref Material referencedMaterial)
        {
            if (referencedMaterial != null)
            {
                Destroy(referencedMaterial);
            }
            referencedMaterial = new Material(material);
            return referencedMaterial;
        }

        /// <summary>
        /// Plays the animation matching the animationType passed in.
        /// </summary>
        /// <param name="animationType">The type of the animation.</param>
        /// <returns>UniTask</returns>
        public async UniTask PlayAnimation(TilesAnimationType animationType)
        {
            // Clears the previous animation's trigger, phoneme and shader effects before the new
            // one starts, so effects from the last animation do not carry over.
            ResetCurrentTrigger();
            TileAnimationInfo animationInfo =  GetAnimationInfoForAnimationType(animationType);
            int playId = ++_animationPlayId;
            if (!string.IsNullOrEmpty(animationInfo.AnimatorKey))
            {
                _animator.SetTrigger(animationInfo.AnimatorKey);
            }
            // Assign this before SetupPhoneme and SetupShaderEffects, because both of them switch
            // on CurrentAnimationType.
            CurrentAnimationType = animationType;
            SetupPhoneme();
            SetupShaderEffects();
            
            // A looping animation never reaches its end options, so it stays until another
            // PlayAnimation call or a reset clears it.
            if (DoesAnimationLoop(animationType))
            {
                // we can't wait for an animation end if the animation never ends
                await UniTask.WaitForEndOfFrame(); //this is to allow animations to start before they are potentially cleared.
            }
            else
            {
                // regular animation - wait for expected time frame.
                await UniTask.Delay(Mathf.RoundToInt(animationInfo.Duration * MillisecondsInSecond));
                // After the delay the tile may have been destroyed; Unity's overloaded null check
                // catches this and skips the reset.
                if (this != null && playId == _animationPlayId)
                {
                    switch (animationInfo.SequenceEndOptions)
                    {
                        // Any end option other than the clear-only one, including unknown values,
                        // goes back to Idle.
                        case SequenceEndOptions.ResetToIdleOnComplete:
                        default:
                            ResetToIdle();
                            break;
                        case SequenceEndOptions.ClearTriggerButNoResetToIdleOnComplete:
                            ResetCurrentTrigger();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Animation types missing from the settings table count as not looping.
        /// </summary>
        public bool DoesAnimationLoop(TilesAnimationType tileAnimationType)
        {
            bool loops = false;
            if (TilesAnimationSettings.TileAnimationData.ContainsKey(tileAnimationType))
            {
                loops = TilesAnimationSettings.TileAnimationData[tileAnimationType].SequenceEndOptions ==
                    SequenceEndOptions.Loop;
            }
            return loops;
        }

        /// <summary>
        /// Sets the scale root - if a duration passed in it will animate it over that duration.
        /// </summary>
        /// <param name="newScale">The new scale.</param>
        /// <param name="duration">The duration.</param>
        public void SetScaleRoot(Vector3 newScale, float duration = 0)
        {
            _tileData.Scale = newScale;
            if (duration > 0)
            {
                _scaleRoot.DOScale(newScale, duration);
            }
            else
            {
                _scaleRoot.localScale = newScale;
            }

            // Gleam scale is inversely proportional to the average scale: an average of 1 gives
            // 10/1 = 10, and 0.5 gives 20, which is clamped to 12. The floor on the average
            // prevents division by zero.
            float scaleAverage = (newScale.x + newScale.y + newScale.z) / 3f;
            if (scaleAverage <= MinScaleAverage)
            {
                scaleAverage = MinScaleAverage;
            }
            float newGleamScale = GleamScaleBaseFactor/scaleAverage;
            if (newGleamScale < MinGleamScale)
            {
                newGleamScale = MinGleamScale;
            }
            if (newGleamScale > MaxGleamScale)
            {
                newGleamScale = MaxGleamScale;
            }
            // These writes go to _faceMaterial, so this must run after SetTileColor has created
            // it.
            SetShaderFloatValueFrontFace(GleamScaleFactorShaderPropertyName, newGleamScale);
            SetShaderFloatValueFrontFace(OutlinePowerShaderPropertyName, .4f);
        }


        /// <summary>
        /// This will allow external classes to get the TextMeshPro of the tile -- in case they need to set the sorting layer (like in dragging).
        /// </summary>
        public TextMeshPro TextMeshPro => _textMP;

        #region Private

        /// <summary> 
        /// This resets the animation back to the idle state without a transition.
        /// </summary>
        private void ResetToIdle()
        {
            // Guards against recursion, because PlayAnimation(Idle) can itself end in ResetToIdle.
            if (CurrentAnimationType != TilesAnimationType.Idle)
            {
                ResetCurrentTrigger();
                // Not awaited: the Idle animation runs on its own while this method returns.
                PlayAnimation(TilesAnimationType.Idle);
            }
        }

        /// <summary>
        /// This resets the trigger value back to none to allow transitions from one animation to another.
        /// </summary>
        private void ResetCurrentTrigger()
        {
            // Uses the last animation played; ClearPhoneme and ClearShaderEffects also read
            // CurrentAnimationType, so it is set to None only after them.
            var animatorKey = GetAnimationInfoForAnimationType(CurrentAnimationType).AnimatorKey;
            if (!string.IsNullOrEmpty(animatorKey))
            {
                _animator.ResetTrigger(animatorKey);
            }
            ClearPhoneme();
            ClearShaderEffects();
            CurrentAnimationType = TilesAnimationType.None;
        }


        /// <summary>
        /// Returns the correct material for the color passed in.
        /// </summary>
        /// <param name="passedColor">The passed color.</param>
        /// <returns>Material</returns>
        private Material GetColorMaterial(TileMaterialColor passedColor)
        {
            if (_tileColorMaterials != null)
            {
                return _tileColorMaterials.GetMaterialForColor(passedColor);
            }
            Debug.LogWarning("You do not have a TileColorMaterialsScriptableObject assigned on this Tile.  Assign one to create a new tile.");
            // A null result here makes SetTileColor clone from null.
            return null;
        }

        /// <summary>
        /// Returns the TileAnimationInfo for the animationType passed in.
        /// </summary>
        /// <param name="tileAnimationType">Type of the tile animation.</param>
        /// <returns>TileAnimationInfo</returns>
        private TileAnimationInfo GetAnimationInfoForAnimationType(TilesAnimationType tileAnimationType)
        {
            if (TilesAnimationSettings.TileAnimationData.ContainsKey(tileAnimationType))
            {
                return TilesAnimationSettings.TileAnimationData[tileAnimationType];
            }
            // Unknown animation types fall back to the None entry, so the table must always
            // contain None.
            return TilesAnimationSettings.TileAnimationData[TilesAnimationType.None];
        }

        /// <summary>
        /// Sets the layer weight to enable or disable the phoneme layer depending on whether or not the animation needs it.
        /// </summary>
        /// <param name="blurtAnimationType">Type of the tile animation.</param>
        /// <returns>bool</returns>
        private bool PhonemeActiveForAnimation(TilesAnimationType blurtAnimationType)
        {
            switch (blurtAnimationType)
            {
                case  TilesAnimationType.Attract:
                case  TilesAnimationType.Tapped:
                case TilesAnimationType.Dragging:
                case TilesAnimationType.SayWord:
                    _animator.SetLayerWeight(1, 1);
                    return true;
                default:
                    _animator.SetLayerWeight(1, 0);
                    return false;
            }
        }

        /// <summary>
        /// This sets the triggers and animation blend values for phoneme playback
        /// </summary>
        private void SetupPhoneme()
        {
            if (PhonemeActiveForAnimation(CurrentAnimationType) && _tileData.PhonemeType != PhonemeType.None)
            {
                _animator.SetFloat(PhonemeBlendKey, _blendValue);
                switch (CurrentAnimationType)
                {
                
                    // TappedNoJump cannot reach this case, because PhonemeActiveForAnimation
                    // returns false for it.
                    case TilesAnimationType.TappedNoJump:
                    case TilesAnimationType.Dragging:
                        _animator.SetTrigger(PhonemeNoJumpAnimationTrigger);
                        break;
                    case TilesAnimationType.Tapped:
                        _animator.SetTrigger(PhonemeAnimationTrigger);
                        break;
                    case TilesAnimationType.SayWord:
                        // SayWord overrides the tile's own blend value with a fixed word blend.
                        _animator.SetFloat(PhonemeBlendKey, SayWordBlendValue);
                        _animator.SetTrigger(WordAnimationTrigger);
                        break;
                }
            }

        }

        /// <summary>
        /// Clears the triggers for the phoneme playback.
        /// </summary>
        private void ClearPhoneme()
        {
            // Only clears what SetupPhoneme would have set for the same animation type and
            // phoneme.
            if (PhonemeActiveForAnimation(CurrentAnimationType) && _tileData.PhonemeType != PhonemeType.None)
            {
                _animator.SetFloat(PhonemeBlendKey, 0);
                _animator.ResetTrigger(PhonemeNoJumpAnimationTrigger);
                _animator.ResetTrigger(PhonemeAnimationTrigger);
                _animator.ResetTrigger(WordAnimationTrigger);
            }
        }

        /// <summary>
        /// This handles turning the outline of the tile on and off.
        /// </summary>
        public bool OuterLineActive
        {
            get
            {
                return _visualOutliner.IsShowing;
            }
            set
            {
                if (value)
                {
                    _visualOutliner.Show();
                }
                else
                {
                    _visualOutliner.Hide();
                }
            }
        }

        /// <summary>
        /// This handles the OutlineShaderPropertyName shader value -- defines whether or not the outline is shown or not.
        /// </summary>
        public bool OutlineActive
        {
            get
            {
                if (Math.Abs(GetShaderFloatValueFrontFace(OutlineShaderPropertyName) - TrueFloatValue) < FloatTolerance)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    SetShaderFloatValueFrontFace(OutlineShaderPropertyName, TrueFloatValue);
                }
                else
                {
                    SetShaderFloatValueFrontFace(OutlineShaderPropertyName, FalseFloatValue);
                }
            }
        }

        /// <summary>
        /// This handles the Gleam shader value -- defines whether or not the gleam is shown or not.
        /// </summary>
        public bool GleamActive
        {
            get
            {
                if (Math.Abs(GetShaderFloatValueFrontFace(GleamShaderPropertyName) - TrueFloatValue) < FloatTolerance)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    SetShaderFloatValueFrontFace(GleamShaderPropertyName, TrueFloatValue);
                }   
                else
                {
                    SetShaderFloatValueFrontFace(GleamShaderPropertyName, FalseFloatValue);
                }
            }
        }

        /// <summary>
        /// This handles the Glow shader value -- defines whether or not the glow is shown or not.
        /// </summary>
        public bool GlowActive
        {
            get
            {
                if (Math.Abs(GetShaderFloatValueFrontFace(GlowShaderPropertyName) - TrueFloatValue) < FloatTolerance)
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    SetShaderFloatValueFrontFace(GlowShaderPropertyName, TrueFloatValue);
                    // Glow and its pulse are always switched on and off together.
                    SetShaderFloatValueFrontFace(GlowPulseShaderPropertyName, TrueFloatValue);
                }
                else
                {
                    SetShaderFloatValueFrontFace(GlowShaderPropertyName, FalseFloatValue);
                    SetShaderFloatValueFrontFace(GlowPulseShaderPropertyName, FalseFloatValue);
                }
            }
        }


        /// <summary>
        /// This handles setting shader values on the front face material.
        /// </summary>
        /// <param name="shaderPropertyName">Name of the shader property.</param>
        /// <param name="newValue">The new value.</param>
        private void SetShaderFloatValueFrontFace(string shaderPropertyName, float newValue)
        {
            _faceMaterial.SetFloat(shaderPropertyName, newValue);
        }

        /// <summary>
        /// This handles getting the shader value off the front face material.
        /// </summary>
        /// <param name="shaderPropertyName">Name of the shader property.</param>
        /// <returns>float</returns>
        private float GetShaderFloatValueFrontFace(string shaderPropertyName)
        {
            return _faceMaterial.GetFloat(shaderPropertyName);
        }

        /// <summary>
        /// Based on the animation tyep we may activate some shader properties (like glow) on the tile renderer.
        /// </summary>
        private void SetupShaderEffects()
        {
            switch (CurrentAnimationType)
            {
                // Both select variants apply identical effects; the NoJump difference lives only
                // in the animator.
                case TilesAnimationType.PersistentSelect:
                    OuterLineActive = true;
                    OutlineActive = true;
                    GlowActive = false;
                        break;
                case TilesAnimationType.PersistentSelectNoJump:
                    OuterLineActive = true;
                    OutlineActive = true;
                    GlowActive = false;
                    break;
                case TilesAnimationType.PersistentCorrectAnswer:
                    GleamActive = true;
                    OutlineActive = false;
                    break;
            }
        }


        /// <summary>
        /// Clears the shader effects - should happen when animation is reset.
        /// </summary>
        private void ClearShaderEffects()
        {
            switch (CurrentAnimationType)
            {
                case TilesAnimationType.PersistentSelect:
                    OuterLineActive = false;
                    OutlineActive = false;
                    GlowActive = false;
                    break;
                case TilesAnimationType.PersistentSelectNoJump:
                    OuterLineActive = false;
                    OutlineActive = false;
                    GlowActive = false;
                    break;
                case TilesAnimationType.PersistentCorrectAnswer:
                    // Unlike PersistentSelect, gleam is reset here because PersistentCorrectAnswer
                    // is the one that turns it on.
                    OuterLineActive = false;
                    GleamActive = false;
                    OutlineActive = false;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Gets the back text mesh pro - for animating textual on words.
        /// </summary>
        /// <returns>TextMeshPro</returns>
        public TextMeshPro BackTextMeshPro => _backTextMeshPro;
        
        /// <summary>
        /// Gets the back attach point - for animating the textual on words with attach point.
        /// </summary>
        /// <returns>Transform</returns>
        public Transform BackAttachPoint => _backTransformAttachPoint;
    }
}
