using CYDAVIK.Reading.TokensService.Data;
using CYDAVIK.Reading.TokensService.Exceptions;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Reading.TokensService.Services
{
    /// <summary>
    /// 3D token. The skinned mesh uses material slot 0 for the face and slot 1 for the back, and
    /// both are recoloured.
    /// </summary>
    public class Token : MonoBehaviour, IToken
    {
        #region Serializable Fields

        [SerializeField] TokenColorMaterialsScriptableObject tokenColorMaterials;
        [SerializeField] Animator _animator;
        [SerializeField] TextMeshPro _textMP;
        [SerializeField] TextMeshPro _backTextMeshPro;
        [SerializeField] SkinnedMeshRenderer _renderer;
        [SerializeField] Transform _scaleRoot;

        #endregion

        #region Constants

        private const float MillisecondsInSecond = 1000f;

        private const string WordAnimationTrigger = "Word";
        private TokenData _tokenData;
        private Material _faceMaterial;
        private Material _backMaterial;
        private int _playVersion;
        /// <summary>
        /// Used internally to set references and configure the Token
        /// </summary>
        /// <param name="tokenData">A data structure that contains information that is used to configure a Token.</param>
        void IToken.Init(TokenData tokenData)
        {
            // This must be assigned first. SetScaleRoot, the Text setter and SetTokenColor all
            // read or write _tokenData.
            _tokenData = tokenData;
            // The scale goes on _scaleRoot, so the root transform is left free for layout.
            SetScaleRoot(_tokenData.Scale);
            Text = _tokenData.Text;
            // The colour is applied even if it equals the stored value, because the Color setter
            // would skip an unchanged value.
            SetTokenColor();
        }

        /// <summary>
        /// Gets and sets the TextMesh Pro text on the tile
        /// </summary>
        public string Text
        {
            get => _textMP.text;
            set
            {
                _tokenData.Text = value;
                _textMP.text = value;
            }
        }

        /// <summary>
        /// Gets the size of the token associated with the tile.
        /// </summary>
        public TokenSize Size => _tokenData.TokenSize;

        /// <summary>
        /// Gets the game object associated with the Tile Component.
        /// </summary>
        public GameObject GameObject => gameObject;

        #endregion

        #region Public Properties

        /// <inheritdoc />
        public TokenAnimationType CurrentAnimationType { get; private set; }

        /// <inheritdoc />
        public TokenMaterialColor Color
        {
            get => _tokenData.TokenMaterialColor;
            set
            {
                // Skips rebuilding the materials when the colour has not changed, which avoids
                // creating and destroying clones.
                if (_tokenData.TokenMaterialColor == value) return;
                _tokenData.TokenMaterialColor = value;
                SetTokenColor();
            }
        }

        #endregion

        #region Private Methods

        private void SetTokenColor()
        {
            // Unity's renderer.materials hands back an array. Changes only take effect once the
            // array is assigned back.
            var materials = _renderer.materials;
            // The mesh needs both a face slot and a back slot. With fewer than two, the colour is
            // left as it is.
            if (materials.Length >= 2)
            {
                var material = GetColorMaterial(_tokenData.TokenMaterialColor);

                // Face and back each get their own clone of the same source material, so the
                // shared asset is never edited.
                materials[0] = UpdateMaterial(material, ref _faceMaterial);
                materials[1] = UpdateMaterial(material, ref _backMaterial);
                _renderer.materials = materials;
            }
            else
            {
                Debug.LogError("There was an error cloning materials.  Color will not work.");
            }
        }

        private Material UpdateMaterial(Material material, ref Material referencedMaterial)
        {
            if (referencedMaterial != null)
            {
                // Destroys the clone made on the previous colour change, so repeated recolouring
                // does not pile up materials.
                Destroy(referencedMaterial);
            }
            referencedMaterial = new Material(material);

            return referencedMaterial;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Plays a designated type of animation for the Token.
        /// Animations allow you to signal the user about the state of the Token in an engaging manner.
        /// You can use a selection of any animations that have been enumerated inside TokenAnimationType.
        /// Animations that are looping will await until the end of the current frame - this is to allow the animator to effectively reset it's state before changing to another animation.
        /// All animations that play for any animation type will revert back to idle when the animation is completed.
        /// There cannot be two animations playing at the same time on the same Token.  If you play another animation before the other has completed, the current one will halt and revert back to idle.
        /// </summary>
        /// <param name="animationType">The type of animation you would like to play.</param>
        public async UniTask PlayAnimation(TokenAnimationType animationType)
        {
            // Clears the trigger of the animation in progress first, so it cannot fire after the
            // new one starts.
            ResetCurrentTrigger();
            var playVersion = ++_playVersion;

            var info = GetAnimationInfoForAnimationType(animationType);
            // None has no key, so playing None only clears the current animation.
            if (!string.IsNullOrEmpty(info.AnimatorKey))
            {
                _animator.SetTrigger(info.AnimatorKey);
            }

            CurrentAnimationType = animationType;
            // A looping animation stays set until something else is played. Waiting one frame
            // gives the animator time to take the trigger.
            if (DoesAnimationLoop(animationType))
            {
                await UniTask.WaitForEndOfFrame();
                return;
            }

            // The duration is in seconds and converted to milliseconds. For example, Tapped at
            // 1.633 waits 1633 ms, then returns to Idle.
            await UniTask.Delay(Mathf.RoundToInt(info.Duration * MillisecondsInSecond));

            // If another animation was played during the delay, that one is left as it is.
            if (playVersion != _playVersion) return;
            ResetToIdle();
        }
        /// <summary>
        /// Allows you to check if the animation for the associated TokenAnimationType is meant to be looping.
        /// </summary>
        /// <param name="tokenAnimationType">The type of animation you would like to play.</param>
        public bool DoesAnimationLoop(TokenAnimationType tokenAnimationType)
        {
            var loopAnimation = false;
            if (TokenAnimationSettings.TokenAnimationData.ContainsKey(tokenAnimationType))
            {
                loopAnimation = TokenAnimationSettings.TokenAnimationData[tokenAnimationType].IsLooping;
            }
            
            return loopAnimation;
        }
        
        /// <summary>
        /// You can adjust the scale of the Token by setting a Vector3 for the desired scale.
        /// If you set the duration to a value higher than 0, the change in scale will occur over the length of this duration setting.
        /// </summary>
        /// <param name="newScale">The desired scale that you would like your token to be set to.</param>
        /// <param name="duration">The length of time that the scale takes to change.</param>
        public void SetScaleRoot(Vector3 newScale, float duration = 0)
        {
            _tokenData.Scale = newScale;
            if (duration > 0)
            {
                _scaleRoot.DOScale(newScale, duration);
            }
            else
            {
                _scaleRoot.localScale = newScale;
            }
        }
        
        /// <summary>
        /// Gathers access to the TextMeshPro associated with the token
        /// </summary>
        public TextMeshPro TextMeshPro => _textMP;

        /// <summary>
        /// Gathers access to the back TextMeshPro associated with the token
        /// </summary>
        public TextMeshPro BackTextMeshPro => _backTextMeshPro;

        #endregion

        #region Private Methods

        private void ResetToIdle()
        {
            // Stops Idle from re-triggering itself. Idle also loops, so it never reaches this
            // point from its own play.
            if (CurrentAnimationType == TokenAnimationType.Idle) return;
            ResetCurrentTrigger();
            // Deliberately not awaited. The idle trigger is set synchronously, before this method
            // returns.
            PlayAnimation(TokenAnimationType.Idle);
        }

        private void ResetCurrentTrigger()
        {
            var animationKey = GetAnimationInfoForAnimationType(CurrentAnimationType).AnimatorKey;
            if (!string.IsNullOrEmpty(animationKey))
            {
                _animator.ResetTrigger(animationKey);
            }

            // None marks that nothing is playing until the caller sets the new type.
            CurrentAnimationType = TokenAnimationType.None;
        }

        /// <summary>
        /// Returns null when no colour asset is assigned.
        /// </summary>
        private Material GetColorMaterial(TokenMaterialColor passedColor)
        {
            if (tokenColorMaterials != null)
            {
                return tokenColorMaterials.GetMaterialForColor(passedColor);
            }
            else
            {
                Debug.LogWarning(
                    "You do not have a TokenColorMaterialsScriptableObject assigned on this Token.  Assign one to create a new Token.");
                return null;
            }
        }
        
        private TokenAnimationInfo GetAnimationInfoForAnimationType(TokenAnimationType tokenAnimationType)
        {
            if (TokenAnimationSettings.TokenAnimationData.ContainsKey(tokenAnimationType))
            {
                return TokenAnimationSettings.TokenAnimationData[tokenAnimationType];
            }
            
            // Animation types not in the table behave like None.
            return TokenAnimationSettings.TokenAnimationData[TokenAnimationType.None];
        }

        private bool PhonemeActiveForAnimation(TokenAnimationType blurtAnimationType)
        {
            switch (blurtAnimationType)
            {
                case TokenAnimationType.Tapped:
                case TokenAnimationType.Dragging:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }
}
