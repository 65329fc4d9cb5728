/*
 * Contract for playing a named character sequence, either awaited or with a completion callback,
 * and for checking whether a name can be played.
 */
using System;
using Cysharp.Threading.Tasks;

namespace CYDAVIK.AnimatedCharacters.Directors
{
	public interface ICharacterDirector
	{
		UniTask ActivateSequence(string sequenceIdentifier);
		void ActivateSequence(string sequenceIdentifier, Action sequenceCompleteCallback);
		bool SequenceAvailable(string sequenceIdentifier);
	}
}
