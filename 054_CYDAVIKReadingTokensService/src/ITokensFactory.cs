using CYDAVIK.Reading.TokensService.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.Reading.TokensService
{
    /// <summary>
    /// A Tokens factory provides convenient methods that are used to manage the life cycle of tile pieces.  
    /// </summary>
    public interface ITokensFactory
    {
        #region Public Methods


        /// <summary>
        /// Instantiate an individual Token from a prefab and configure it with data.
        /// </summary>
        /// <param name="tokenData">A data structure containing information about the Token that you would like to instantiate.</param>
        /// <param name="parentTransform">Sets the transform of the parent of the Token</param>
        UniTask<IToken> CreateToken(TokenData tokenData, Transform parentTransform);
        /// <summary>
        /// Resets a list that tracks which colors are currently in use when assigning random colors.  This will help to ensure each color is utilized if an instance requires more tiles than there are colors.
        /// </summary>
        void ResetRandomlyExhaustiveColorList();

        #endregion
    }
}
