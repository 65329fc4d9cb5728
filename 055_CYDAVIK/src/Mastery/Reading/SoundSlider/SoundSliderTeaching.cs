/*
 * Runs the sound-slider teaching intro. Play spawns one token per letter under the camera, then
 * chains timed steps through PromiseUtilities.Sequence, so each step starts when the previous
 * promise resolves. The tokens fly in as a stack with only the front one visible. TeachTokens
 * teaches the front token, then rotates the stack so the next one comes forward. _tokens is shared
 * state whose order decides which token is taught next, and FlyTokensAway destroys the tokens and
 * nulls the list, so Play must run again before any helper is reused.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Animals = CYDAVIK.Mastery.Reading.Shared.V1.Animals;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CYDAVIK.Mastery.Reading.SoundSlider
{
    internal class SoundSliderTeaching : ISoundSliderTeaching
    {
        [Inject]
        private IWaitPromiseService _waitPromiseService;
        [Inject]
        private ISoundSliderAudioManager _audioManager;
        [Inject]
        private IHelpingHandService _helpingHand;
        [Inject]
        private ISoundSliderBlackFade _blackFade;
        [Inject]
        private IInjector _injector;
        [Inject]
        private ISoundSliderInactivityService _inactivityService;
        [Inject]
        private Animals.AnimalLettersContainer _animalLetterContainer;
        [Inject]
        private Animals.AnimalMeshContainer _animalMeshContainer;
        [Inject]
        private SoundSliderAudio _audioKeys;

        /// <summary>
        /// These are camera-local offsets: tokens spawn at _tileSpawnPos and return there when
        /// leaving, and they float in view at _tileFloatPos, with later tokens pushed further along
        /// z.
        /// </summary>
        private Vector3 _tileSpawnPos = new Vector3(0, 0.2f, 0.25f);
        private Vector3 _tileFloatPos = new Vector3(0, 0.0f, 0.12f);

        /// <summary>
        /// Ordered stack of live tokens; index 0 is the front token and the one taught next.
        /// </summary>
        private List<SoundSliderTeachingToken> _tokens;
        private Camera _camera;

        public IPromise Play(List<LetterData> teachingLetters, Camera camera, SoundSliderTeachingToken teachingTokenPrefab, bool isFirstTimePlaying)
        {
            _camera = camera;
            _tokens = new List<SoundSliderTeachingToken>();
            foreach (LetterData letterData in teachingLetters)
            {
                SoundSliderTeachingToken token = UnityEngine.Object.Instantiate<SoundSliderTeachingToken>(teachingTokenPrefab);
                // Injection runs before Setup, so the token's [Inject] fields are filled before
                // anything uses it.
                _injector.Inject(token);

                token.Setup(letterData, _animalMeshContainer.CreateAnimalMesh(letterData.Letter), _animalLetterContainer.CreateAnimal(letterData.Letter));
                // Parenting to the camera makes every later position camera-local, so the tokens
                // stay in front of the view.
                token.transform.SetParent(camera.transform);
                token.transform.localPosition = _tileSpawnPos;
                token.transform.localEulerAngles = Vector3.zero;
                token.transform.localScale = Vector3.one * 1.5f;

                _tokens.Add(token);
            }

            _helpingHand.SetScaleOffset(new Vector3(0.45f, 0.45f, 0.45f));
            return PromiseUtilities.Sequence(

                // Pause
                () => _waitPromiseService.Run(1.5f, null),

                // Play welcome audio
                () =>
                {
                    if (isFirstTimePlaying) return _audioManager.PlayWithDelays(_audioKeys.WelcomeToSoundSliderInThisGameYouWillMatchSoundsToTheirLetters, 0.0f, 0.25f);
                    else return Promise.Resolved();
                },

                // Show tokens
                () =>
                {
                    // The fade is not waited on; its 0.25 s runs alongside the fly-in.
                    _blackFade.FadeTo(0.7f, 0.25f);
                    return FlyTokensIn();
                },
                
                // Teach tokens
                () => TeachTokens(),

                () =>
                {
                    _blackFade.FadeTo(0, 0.25f);
                    // FlyTokensAway's promise is not returned, so the closing audio starts while
                    // the tokens are still leaving.
                    FlyTokensAway();
                    return Promise.Resolved();
                },

                // Play game audio
                () => _audioManager.PlayWithDelays(_audioKeys.AlrightLetsPlayTheGame, 0.0f, 0.25f)
            );
        }

        private IPromise TeachTokens()
        {
            // The chain is built up front, but each lambda reads _tokens[0] only when it runs, and
            // ShuffleTokens moves the front token to the end. With tokens A,B,C the steps are:
            // teach A, shuffle to B,C,A, teach B, shuffle to C,A,B, teach C. No shuffle follows
            // the last teach.
            List<Func<IPromise>> chain = new List<Func<IPromise>>();
            for (int i = 0; i < _tokens.Count;i++)
            {
                chain.Add(() => TeachToken(_tokens[0]));
                if (i + 1 < _tokens.Count){
                    chain.Add(() => ShuffleTokens());
                }
            }
            return PromiseUtilities.Sequence(chain);
        }

        private IPromise TeachToken(SoundSliderTeachingToken token)
        {
            return PromiseUtilities.Sequence
            (
                // Play intro audio
                () => _audioManager.PlayWithDelays(string.Format(_audioKeys.HereIsTheLetterX, token.Letter), 0.0f, 0.25f),

                // Play challenge chorus
                () => token.Letter == "x" ? 
                _audioManager.PlayWithDelays(string.Format(_audioKeys.TapToFindOutWhatAnimalEndsWithTheSoundX, token.Phoneme), 0.0f, 0.25f) :
                _audioManager.PlayWithDelays(string.Format(_audioKeys.TapToFindOutWhatAnimalBeginsWithTheSoundX, token.Phoneme), 0.0f, 0.25f),

                // Wait for tap
                () =>
                {
                    _inactivityService.SetState(InactivityState.TapToFindOutWhatAnimalEndsWithTheSoundX, token.Phoneme);
                    // The offset from the token's world position places the helping hand over the
                    // tile.
                    Vector3 tokenWorldPos = token.transform.position + new Vector3(0.015f, -0.075f, 0.1f);
                    _helpingHand.Show(tokenWorldPos, true);
                    // This promise resolves on the token's first allowed tap.
                    return token.WaitForTap();
                },

                () =>
                {
                    // Once tapped, the inactivity prompt and the hand are cleared before teaching
                    // starts.
                    _inactivityService.CancelTimer();
                    _helpingHand.Hide();
                    return Promise.Resolved();
                },

                // Teach
                () => token.TeachLetter()
            );
        }

        private IPromise FlyTokensIn()
        {
            // Each token starts 0.1 s later and lands 0.05 further along local z, which forms a
            // staggered stack behind the first.
            float speed = 1;
            float delay = 0;
            float extraZ = 0;
            foreach (SoundSliderTeachingToken token in _tokens)
            {
                Component c = token;
                c.transform.DOLocalMoveY(_tileFloatPos.y, speed).SetEase(Ease.OutExpo).SetDelay(delay);
                c.transform.DOLocalMoveZ(_tileFloatPos.z + extraZ, speed).SetEase(Ease.OutQuad).SetDelay(delay);
                delay += 0.1f;
                extraZ += 0.05f;
            }
            // The wait covers the last tween. With 3 tokens, delay is 0.3 after the loop, so the
            // wait is 1 + 0.3 = 1.3 s. After it, every token but the front one is hidden.
            return _waitPromiseService.Run(speed + delay, null).Then(() =>
            {
                for (int i = 1; i < _tokens.Count; i++){
                    if (_tokens[i] != null && _tokens[i].gameObject != null){
                        _tokens[i].gameObject.SetActive(false);
                    }
                }
            });
        }

        private IPromise ShuffleTokens()
        {
            // Hidden tokens are shown again so the rotation is visible.
            foreach (SoundSliderTeachingToken token in _tokens)
            {
                token.gameObject.SetActive(true);
            }

            // Shuffle list
            SoundSliderTeachingToken tempToken = _tokens[0];
            _tokens.RemoveAt(0);
            _tokens.Add(tempToken);

            // Animate tokens going back
            float speed = 0.6f;
            float delay = 0.2f;
            float extraZ = 0;
            // Every token except the moved one (now last) slides one slot forward. The old front
            // token then hops to the back slot at extraZ = 0.05 × (Count − 1).
            for (int i = 0; i < _tokens.Count - 1;i++)
            {
                _tokens[i].transform.DOLocalMove(_tileFloatPos + new Vector3(0, 0, extraZ), speed).SetEase(Ease.OutQuad).SetDelay(delay);
                delay += 0.05f;
                extraZ += 0.05f;
            }
            tempToken.transform.DOLocalJump(_tileFloatPos + new Vector3(0, 0, extraZ), 0.05f, 1, 1f);

            // With 3 tokens, delay ends at 0.2 + 0.1 = 0.3, so the wait is 0.9 s. After it, only
            // the new front token stays visible.
            return _waitPromiseService.Run(speed + delay, null).Then(() =>
            {
                for (int i = 1; i < _tokens.Count; i++)
                {
                    _tokens[i].gameObject.SetActive(false);
                }
            });
        }

        private IPromise FlyTokensAway()
        {
            // All tokens are shown so the whole stack flies back to the spawn point.
            foreach (SoundSliderTeachingToken token in _tokens)
            {
                token.gameObject.SetActive(true);
            }

            float speed = 1f;
            float delay = 0;
            foreach (SoundSliderTeachingToken token in _tokens)
            {
                token.transform.DOLocalMove(_tileSpawnPos, speed).SetEase(Ease.InQuad).SetDelay(delay);
                delay += 0.1f;
            }

            // Waits 1 s, then destroys every token object and clears _tokens, so the helpers need
            // another Play before use.
            return _waitPromiseService.Run(speed, null).Then(() =>
            {
                for (int i = 0; i < _tokens.Count; i++)
                {
                    GameObject.Destroy(_tokens[i].gameObject);
                }
                _tokens = null;
            });
        }
    }
}
