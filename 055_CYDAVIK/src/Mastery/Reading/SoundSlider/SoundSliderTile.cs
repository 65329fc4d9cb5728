/*
 * Drives one letter tile: it shows the letter on the front and an animal on the back, and it moves
 * through its round by tweens and animator triggers. Setup fills the tile and shrinks it to zero
 * scale, and Reveal later puts it at a token's place and hides that token. Each move (jumping to
 * the camera, settling into a slot, flipping, rolling away) returns a promise that resolves after
 * a fixed wait or when its tween sequence ends, so callers can chain the steps. Settling and
 * rolling away both start disco light patterns picked from the node index in the game data.
 */
using UnityEngine;
using TMPro;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.Promises.V1.Core;
using DG.Tweening;
using System;
using CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using Disco = CYDAVIK.Mastery.Reading.Shared.V1.DiscoLightService;
using CYDAVIK.Mastery.Reading.Utilities;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
	internal class SoundSliderTile : Tile, ISoundSliderTile
	{
		[Inject] private IWaitPromiseService _waitPromiseService            = default;
		[Inject] private AnimalLettersContainer _animalLetterContainer      = default;
		[Inject] private Disco.IDiscoLightUpdateService _discoService       = default;
		[Inject] private ISoundSliderAudioManager _audioManager             = default;
		[Inject] private SoundSliderAudio _audioKeys                        = default;
		[Inject] private SoundSliderGameDataPayload _gameData               = default;
		[Inject] private IContainer _container                              = default;
		private TextMeshProUGUI _text;
		private Animator _animal;

		public string Letter { get; private set; }
		public bool Correct { get; private set; }

		public void Setup(LetterData letterData, Material material)
		{
			// The animal hangs from the "back_snap_point" descendant, so the tile prefab must
			// contain it.
			var animalPoint = GetGrandchild("back_snap_point");

			Letter             = letterData.Letter;
			// SoundId is later used to pick the phoneme blurt in ShowAnimalV2.
			SoundId            = letterData.Phoneme;

			Shadow.IsEnabled = false;

			_text = GetComponentInChildren<TextMeshProUGUI>();
			_text.text = Letter;
			
			_animal = _animalLetterContainer.CreateAnimal(Letter);
			_animal.transform.SetParent(animalPoint);
			_animal.transform.localPosition = new Vector3(0.0002f, -0.001f, 0.0035f);
			_animal.transform.localEulerAngles = new Vector3(0, 0, 0);
			_animal.transform.localScale = new Vector3(1, 1, 0.1f);
			SetMaterial(material);
			// Hidden at zero scale until Reveal restores full scale.
			transform.localScale = Vector3.zero;
		}

		public void Reveal(SoundSliderToken token)
		{
			// Takes the token's parent and sits at the origin, so the tile appears in exactly the
			// token's place while the token is shrunk out of view.
			transform.SetParent(token.transform.parent);
			transform.localPosition = Vector3.zero;
			transform.localEulerAngles = Vector3.zero;
			transform.localScale = Vector3.one;
			token.transform.localScale = Vector3.zero;
			Animator.SetTrigger("Spawn");
		}

		private Transform GetGrandchild(string childName)
		{
			// GetComponentsInChildren also returns the tile's own transform, so the search covers
			// the tile and every descendant and gives the first name match, or null.
			foreach (Transform grandchild in transform.GetComponentsInChildren<Transform>())
				if (grandchild.name == childName)
					return grandchild;
			return null;
		}

		public void PlayAnimalAnimation() => _animal.SetBool("IsPlaying", true);

		public IPromise GoToCamera(Transform camera)
		{
			const float DURATION = 1.7f;
			// The bounce sound plays 0.6 s into the 1.7 s jump; the returned promise waits 1.8 s,
			// which is 0.1 s past the jump's end.
			_waitPromiseService.Run(0.6f).Then
				(() => { _audioManager.Play(_audioKeys.SFX_TileBounceForward); });
			Animator.SetTrigger("JumpForward");
			transform.SetParent(camera);
			// Three hops over 1.7 s to a fixed spot just below and in front of the camera it is
			// now parented to.
			transform.DOLocalJump(new Vector3(0f, -0.0235f, 0.11f), 0.03f, 3, DURATION).SetEase(Ease.Linear);
			transform.DOLocalRotate(Vector3.zero, DURATION).SetEase(Ease.InOutQuad);
			return _waitPromiseService.Run(DURATION + 0.1f);
		}

		public IPromise GoToCorrectSlot(Transform slot, ParticleSystem slotParticle)
		{
			Correct = true;
			_audioManager.Play(_audioKeys.SFX_TileJumpToSlot);
			var promise = new Promise();
			const int DURATION = 1;
			transform.SetParent(slot);
			transform.DOLocalRotate(Vector3.zero, DURATION).SetEase(Ease.OutQuad);
			Animator.SetTrigger("JumpToBack");

			// Steps run in order: a one-second jump to the slot origin, a 0.35 s drop to Y -0.029,
			// then a 0.4 s rise to -0.012, for about 1.75 s in all. The particle burst is started
			// by a separate 0.2 s wait after the jump and does not hold up the sequence.
			Sequence tileSettleInSlotSequence = DOTween.Sequence();
			tileSettleInSlotSequence.
				Append(transform.DOLocalJump(Vector3.zero, 0.04f, 1, DURATION).OnComplete
					(() => _waitPromiseService.Run(0.2f).Then
						(() => {
						 	slotParticle.transform.position = slot.position; 
						 	slotParticle.transform.localEulerAngles = new Vector3(270,0,0);
						 	slotParticle.Play(); })
					)
				 ).
				Append(transform.DOLocalMoveY(-0.029f, 0.35f).SetEase(Ease.OutCubic).OnComplete(() =>
				{
					PlayDisco();		
					// The front text is hidden once the tile has settled.
					_text.gameObject.SetActive(false);
				})).
				Append(transform.DOLocalMoveY(-0.012f, 0.4f).SetEase(Ease.InOutQuad)).
				OnComplete(promise.Resolve);
			
			// Resolved only when the whole settle sequence has finished.
			return promise;
		}

		public IPromise ShowAnimal()
		{
			const float DURATION = 0.65f;
			// A 180° turn about Y shows the back, where the animal sits.
			transform.DOLocalRotate(new Vector3(0, 180, 0), DURATION).SetEase(Ease.InOutBack);
			_audioManager.Play(_audioKeys.SFX_TokenAndTileFlip);
			return _waitPromiseService.Run(DURATION);
		}

		public IPromise ShowAnimalV2(ParticleSystem slotParticle)
		{
			// The static animal from Setup is hidden while a separate animated phoneme animal
			// plays, and it returns at 0.7 scale in the last step.
			_animal.transform.localScale = Vector3.zero;
			var _animatedLetters = _container.ResolveWithCategory<AnimalLettersContainer>("Phonemes").CreateAnimal(Letter);
			var animalPoint = GetGrandchild("back_snap_point");
			_animatedLetters.transform.SetParent(animalPoint);
			_animatedLetters.transform.localPosition = new Vector3(0.0002f, -0.001f, 0.0035f);
			_animatedLetters.transform.localEulerAngles = new Vector3(0,0,0);
			_animatedLetters.transform.localScale = new Vector3(0.004f, 0.004f, 0.001f);
			// The four steps run one after another: flip for 0.65 s, blurt the phoneme while the
			// animal animates for 1 s, pop for 0.25 s, then swap back to the static animal.
			return PromiseUtilities.Sequence(
				() => 
				{ 
					const float DURATION = 0.65f;
					transform.DOLocalRotate(new Vector3(0, 180, 0), DURATION).SetEase(Ease.InOutBack);
					_audioManager.Play(_audioKeys.SFX_TokenAndTileFlip);
					return _waitPromiseService.Run(DURATION);
				},
				() =>
				{
					// The audio key is a format string filled with this tile's SoundId.
					_audioManager.Play(string.Format(_audioKeys.BlurtPhonemeX, SoundId));
					_animatedLetters.SetBool("IsPlaying", true);
					return _waitPromiseService.Run(1f); 
				},
				() =>
				{
					_animatedLetters.transform.PopOpen(_animatedLetters.transform.localScale, 1.2f);
					return _waitPromiseService.Run(0.25f); 
				},
				() =>
				{
					UnityEngine.Object.Destroy(_animatedLetters.gameObject);
					_audioManager.Play(_audioKeys.SFX_PhonemePoof);
					var parent = slotParticle.gameObject.transform.parent;
					// The particle is moved to the animal point to take its position and angle,
					// then returned to its old parent. SetParent keeps world position by default,
					// so it stays there.
					slotParticle.transform.SetParent(animalPoint);
					slotParticle.transform.localPosition = new Vector3(0, 0, -0.01f);
					slotParticle.transform.localEulerAngles = new Vector3(90,0,0);
					slotParticle.transform.SetParent(parent);
					slotParticle.Play(); 
					_animal.transform.localScale = Vector3.one * 0.7f;
					_animal.gameObject.PopOpen();
					return Promise.Resolved();
				});
		}

		public IPromise ShowLetter()
		{
			const float DURATION = 0.65f;
			// Turns back to 0° so the letter face shows again.
			transform.DOLocalRotate(new Vector3(0, 0, 0), DURATION).SetEase(Ease.InOutBack);
			_audioManager.Play(_audioKeys.SFX_TokenAndTileFlip);
			return _waitPromiseService.Run(DURATION);
		}

		public IPromise Spawn()
		{
			const float DURATION = 1;
			return _waitPromiseService.Run(DURATION);
		}

		public IPromise GoAway()
		{
			Correct = false;
			_audioManager.Play(_audioKeys.SFX_TileSlideAway);
			// A temporary pivot at the animal's position lets the tile roll around that point
			// instead of its own origin.
			var tileRotator = new GameObject("rotator").transform;
			tileRotator.SetParent(transform.parent);
			tileRotator.position = _animal.transform.position;
			tileRotator.localEulerAngles = Vector3.zero;
			transform.SetParent(tileRotator);
			PlayDisco();
			Animator.SetTrigger("RollAway");
			// Moves 0.1 to the right while turning -90° about Z over 0.6 s. The returned promise
			// waits a full second.
			tileRotator.DOLocalMove(tileRotator.transform.localPosition + new Vector3(0.1f,0,0), 0.6f).SetEase(Ease.InBack);
			tileRotator.DOLocalRotate(new Vector3(0, 0, -90), 0.6f).SetEase(Ease.InBack);
			return _waitPromiseService.Run(1f);
		}

		private void PlayDisco()
		{
			// Node indices outside 1 to 8 are replaced by a random one. The integer Random.Range
			// excludes its maximum, so 9 gives 1 to 8.
			var startingNode = _gameData.NodeIndex;
			if (startingNode < 1 || startingNode > 8)
				startingNode = UnityEngine.Random.Range(1, 9);
				
			_discoService.StartTargetGroupWithNewGameplayPattern(0, startingNode);
			// The second group is offset by 8, so node 3 starts group 0 at 3 and group 1 at 11.
			_discoService.StartTargetGroupWithNewGameplayPattern(1, startingNode + 8);
			_audioManager.Play(_audioKeys.SFX_DiscoSequence);
		}
	}
}
