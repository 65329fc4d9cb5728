/*
 * Persists a session token string in PlayerPrefs, plus a flag marking it as an authentication
 * token, under two separate keys.
 */
using CYDAVIK.SessionServices.V1.Core;
using CYDAVIK.SessionServices.V1.Interfaces;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading
{
	/// <summary>
	/// A token cache that uses <see cref="PlayerPrefs"/> for storage.
	/// </summary>
	public class PlayerPrefsTokenCache : ITokenCache
	{
		private const string _prefsKey = "token";
		private const string _authPrefsKey = "token_is_auth";
		private const string _trueString = "True";

		/// <inheritdoc />
		public void Store(IToken token)
		{
			PlayerPrefs.SetString(_prefsKey, token.Value);
		}

		/// <inheritdoc />
		public IToken Get()
		{
			// With no stored value, the returned token wraps an empty string.
			return new Token(PlayerPrefs.GetString(_prefsKey, string.Empty));
		}

		/// <inheritdoc />
		public void Remove()
		{
			PlayerPrefs.DeleteKey(_prefsKey);
		}

		/// <inheritdoc />
		public bool HasToken()
		{
			return PlayerPrefs.HasKey(_prefsKey);
		}

		/// <inheritdoc />
		public void SetIsAuthenticationToken(bool isAuthenticationToken)
		{
			// bool.ToString() yields "True" or "False", which matches _trueString on read.
			PlayerPrefs.SetString(_authPrefsKey, isAuthenticationToken.ToString());
		}

		/// <inheritdoc />
		public bool HasAuthenticatedToken()
		{
			// Remove clears only the token key, so the HasToken check stops a leftover flag from
			// counting.
			return HasToken() && PlayerPrefs.GetString(_authPrefsKey) == _trueString;
		}
	}
}
