/*
 * Wraps a raw token string so it can be stored in the token cache.
 */
using CYDAVIK.SessionServices.V1.Interfaces;

namespace CYDAVIK.SessionServices.V1.Core
{
    public class Token : IToken
    {
        public string Value { get; set; }
        public Token(string token)
        {
            Value = token;
        }

    }
}
