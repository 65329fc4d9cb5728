using CYDAVIK.Reading.TokensService.Data;
using Cysharp.Threading.Tasks;
using TMPro;
using UnityEngine;

namespace CYDAVIK.Reading.TokensService
{
    /// <summary>
    /// Tokens are MonoBehaviors that provide a visual representation of text as a piece.
    /// You can modify the appearance of the text on the Token
    /// </summary>
    public interface IToken
    {
        #region Public Properties

        /// <summary>
        /// Sets and Gets the text associated with the Token.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Gets the appropriate size for this Token based on the length of text within the token.
        /// </summary>
        TokenSize Size { get; }

        /// <summary>
        /// Gathers the GameObject of the Token.  This will allow you to adjust it's parent, scale, position, or other visually perceived values.
        /// </summary>
        GameObject GameObject { get; }

        /// <summary>
        /// Gets the TokenAnimationType of the animation currently playing on the Token.
        /// </summary>
        TokenAnimationType CurrentAnimationType { get; }

        /// <summary>
        /// The Token Material color for the Token
        /// </summary>
        TokenMaterialColor Color { get; set; }
        
        /// <summary>
        ///   TextMeshPro of the Token
        /// </summary>
        TextMeshPro TextMeshPro { get; }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Used to configure the Token with appropriate variables and components.
        /// </summary>
        /// <param name="tokenData">A data structure that contains information that is used to configure a Token.</param>
        internal void Init(TokenData tokenData);

        /// <summary>
        /// Plays a designated type of animation for the Token.
        /// Animations allow you to signal the user about the state of the Token in an engaging manner.
        /// You can use a selection of any animations that have been enumerated inside TokenAnimationType.
        /// Anmiations that are looping will await until the end of the current frame - this is to allow the animator to effectively reset it's state before changing to another animation.
        /// All animations that play for any animation type will revert back to idle when the animation is completed.
        /// There cannot be two animations playing at the same time on the same Token.  If you play another animation before the other has completed, the current one will halt and revert back to idle.
        /// </summary>
        /// <param name="tokenAnimationType">The type of animation you would like to play.</param>
        UniTask PlayAnimation(TokenAnimationType tokenAnimationType);
 
        /// <summary>
        /// Allows you to check if the animation for the associated TokenAnimationType is meant to be looping.
        /// </summary>
        /// <param name="tokenAnimationType">The type of animation you would like to play.</param>
        bool DoesAnimationLoop(TokenAnimationType tokenAnimationType);
        
        /// <summary>
        /// You can adjust the scale of the Token by setting a Vector3 for the desired scale.
        /// If you set the duration to a value higher than 0, the change in scale will occur over the length of this duration setting.
        /// </summary>
        /// <param name="newScale">The desired scale that you would like your token to be set to.</param>
        /// <param name="duration">The length of time that the scale takes to change.</param>
        void SetScaleRoot(Vector3 newScale, float duration = 0);

        #endregion
    }
}
