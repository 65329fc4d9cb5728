/*
 * Contract for an object that loads a character by key and exposes the loaded character's
 * director.
 */
using CYDAVIK.AnimatedCharacters.Directors;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CYDAVIK.AnimatedCharacters.Resolvers
{
	public interface ICharacterResolver
	{
		string AddressableKey { get; }
		ICharacterDirector Character { get; }
		UniTask LoadAsset();
	}
}
