using Cysharp.Threading.Tasks;
using DG.Tweening;
using CYDAVIK.Reading.TokensService.Data;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Serialization;
using TMPro;

namespace CYDAVIK.Reading.TokensService
{
    /// <summary>
    /// 2D token. Its visual state comes from the texture offset into a 2×2 atlas and a scale on the
    /// bottom transform.
    /// </summary>
    public class Token2d : MonoBehaviour, IToken
    {
        #region Serialized Fields

        [Header("Internal Dependencies")]
        [SerializeField] [Tooltip("Text mesh component which will have its value set.")] 
        private TMP_Text _text;
        [SerializeField] [Tooltip("Renderer which will have its materials adjusted.")] 
        private Renderer _renderer;
        [SerializeField] [Tooltip("Transform at base of token, used for manipulations that need to happen from that point.")] 
        private Transform _bottomTransform;

        [SerializeField] [Tooltip("Animator component for triggering animation states")] Animator _animator; 
        [SerializeField] [Tooltip("transform for scaling Token")] Transform _scaleRoot;

        #endregion

        #region Constants

        private const float MillisecondsInSecond = 1000f;
        
        /// <summary>
        /// Caching the property ID avoids a string lookup on every state change.
        /// </summary>
        private static readonly int BaseMapProperty = Shader.PropertyToID("_BaseMap");

        #endregion
        
        #region Public Enums

        public enum State
        {
            NotSelected,
            Selected,
            SubmittedCA,
            SubmittedWA
        }

        #endregion

        #region Private Fields

        private TokenData _tokenData;
        private Material _material;

        private TokenAnimationType _currentAnimationType;

        private int _animationPlayId;

        /// <summary>
        /// Selected and submitted states enlarge the base by 10%.
        /// </summary>
        private readonly Vector3 _selectionScale = new Vector3(1.1f, 1.1f, 1.1f);

        #endregion

        #region Initialization

        /// <summary>
        /// Stores the data, applies the scale and stores the text. No colour is applied here.
        /// </summary>
        void IToken.Init(TokenData tokenData)
        {
            _tokenData = tokenData;
            SetScaleRoot(_tokenData.Scale);
            Text = _tokenData.Text;
        }

        public string Text { get; set; }

        public TokenSize Size { get; }
        public GameObject GameObject => gameObject;
        public TokenAnimationType CurrentAnimationType
        {
            get => _currentAnimationType;
            private set => _currentAnimationType = value;
        }

        public TokenMaterialColor Color { get; set; }

        #endregion

        /// <summary>
        /// The instance material is taken once, so state changes affect only this token.
        /// </summary>
        private void Awake()
        {
            _material = _renderer.material;
            SetState(State.NotSelected);
        }

        /// <summary>
        /// Each state selects one quadrant of the texture. (0,0) is not selected, (0.5,0) is
        /// selected, (0,0.5) is a correct submission and (0.5,0.5) is a wrong one.
        /// </summary>
        public void SetState(State state)
        {
            switch (state)
            {
                case State.NotSelected:
                    _material.SetTextureOffset(BaseMapProperty, new Vector2(0, 0));
                    _bottomTransform.localScale = Vector3.one;
                    break;
                case State.Selected:
                    _material.SetTextureOffset(BaseMapProperty, new Vector2(0.5f, 0));
                    _bottomTransform.localScale = _selectionScale;
                    break;
                case State.SubmittedCA:
                    _material.SetTextureOffset(BaseMapProperty, new Vector2(0, 0.5f));
                    _bottomTransform.localScale = _selectionScale;
                    break;
                case State.SubmittedWA:
                    _material.SetTextureOffset(BaseMapProperty, new Vector2(0.5f, 0.5f));
                    _bottomTransform.localScale = _selectionScale;
                    break;
            }
        }
        
        /// <summary>
        /// Writes straight to the text component. The Text property only holds a value.
        /// </summary>
        public void SetText(string value) => _text.text = value;
        
        /// <summary>
        /// Plays a designated type of animation for the Token.
        /// Animations allow you to signal the user about the state of the Token in an engaging manner.
        /// You can use a selection of any animations that have been enumerated inside TokenAnimationType.
        /// Anmiations that are looping will await until the end of the current frame - this is to allow the animator to effectively reset it's state before changing to another animation.
        /// All animations that play for any animation type will revert back to idle when the animation is completed.
        /// There cannot be two animations playing at the same time on the same Token.  If you play another animation before the other has completed, the current one will halt and revert back to idle.
        /// </summary>
        /// <param name="animationType">The type of animation you would like to play.</param>
        public async UniTask PlayAnimation(
            TokenAnimationType animationType)
        {
            var playId = ++_animationPlayId;
            // Clears the previous trigger so it cannot fire after the new one.
            ResetCurrentTrigger();

            var info = GetAnimationInfoForAnimationType(animationType);
            if (!string.IsNullOrEmpty(info.AnimatorKey))
            {
                _animator.SetTrigger(info.AnimatorKey);
            }

            CurrentAnimationType = animationType;
            // Looping animations return after one frame and stay active until replaced.
            if (DoesAnimationLoop(animationType))
            {
                await UniTask.WaitForEndOfFrame();
                return;
            }
            
            // The duration in seconds becomes milliseconds. For example, WrongAnswer at 3.6 waits
            // 3600 ms.
            await UniTask.Delay(Mathf.RoundToInt(info.Duration * MillisecondsInSecond));
            if (playId != _animationPlayId) return;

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
        public TextMeshPro TextMeshPro { get; }

        private void ResetToIdle()
        {
            // Prevents Idle from re-triggering itself.
            if (CurrentAnimationType == TokenAnimationType.Idle) return;
            ResetCurrentTrigger();
            // Not awaited. The idle trigger is set before this method returns.
            PlayAnimation(TokenAnimationType.Idle);
        }

        private void ResetCurrentTrigger()
        {
            var animationKey = GetAnimationInfoForAnimationType(CurrentAnimationType).AnimatorKey;
            if (!string.IsNullOrEmpty(animationKey))
            {
                _animator.ResetTrigger(animationKey);
            }

            // None marks that nothing is playing until a new type is assigned.
            CurrentAnimationType = TokenAnimationType.None;
        }

        private TokenAnimationInfo GetAnimationInfoForAnimationType(TokenAnimationType tokenAnimationType)
        {
            if (TokenAnimationSettings.TokenAnimationData.ContainsKey(tokenAnimationType))
            {
                return TokenAnimationSettings.TokenAnimationData[tokenAnimationType];
            }
            
            return TokenAnimationSettings.TokenAnimationData[TokenAnimationType.None];
        }
    }
}
