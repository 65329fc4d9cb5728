/*
 * Timeline-based director that derives from BaseCharacterDirector, so injection hooks it to the
 * same pause events. It holds a serialized PlayableDirector reference.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace CYDAVIK.AnimatedCharacters.Directors.Mono
{
	public class CharacterTimelineDirector : BaseCharacterDirector
	{
		[SerializeField]
		PlayableDirector _playableDirectorComponent;

		public override Cysharp.Threading.Tasks.UniTask ActivateSequence(string sequenceIdentifier)
		{
			throw new NotImplementedException();
		}


		public override void ActivateSequence(string sequenceIdentifier, Action sequenceCompleteCallback)
		{
			throw new NotImplementedException();
		}


		public override bool SequenceAvailable(string sequenceIdentifier)
		{
			throw new NotImplementedException();
		}


		protected override void OnPaused(bool isPaused)
		{
			throw new NotImplementedException();
		}
	}
}
