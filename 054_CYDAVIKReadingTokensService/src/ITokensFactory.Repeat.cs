/*
 * Declares an asynchronous factory that builds a token from TokenData under a parent Transform,
 * and a color-list reset.
 */
using System;
using CYDAVIK.Reading.TokensService.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CYDAVIK.Reading.TokensService
{
    public interface ITokensFactory
    {
        UniTask<IToken> CreateToken(TokenData tokenData, Transform parentTransform);
        void ResetRandomlyExhaustiveColorList();
    }
}
