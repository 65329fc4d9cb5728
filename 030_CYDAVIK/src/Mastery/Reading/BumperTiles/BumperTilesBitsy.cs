/*
 * Animates the sign-holding character, keeps a row of checkmarks for the round and forwards taps
 * on the character to listeners. Init must run first: it subscribes to drag events, creates one
 * checkmark under each child of the node set picked by the round count, loads blend data from JSON
 * and starts an animated texture. Most later calls play a sound and set the same trigger or bool
 * on both the character and sign animators, so the two stay in step. AddCheckmark walks a shared
 * index forward through the checkmarks, and SayLetter returns the audio promise so callers can
 * wait for speech to end.
 */
using System.Collections.Generic;
using CYDAVIK.Promises.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using DG.Tweening;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.HelpingHand.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.Shared.GameData;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.JsonServices.V1.Interfaces;
using UnityEngine;
using TMPro;

namespace CYDAVIK.Mastery.Reading.BumperTiles
{
    public class BumperTilesBitsy : MonoBehaviour
    {
        //Data
        [SerializeField]
        private List<Transform> _nodeSetParents = new List<Transform>();

        //Dependencies
        [Inject]
        private IDraggableFactory _draggableFactory;
        [Inject]
        private IBumperTilesInactivityService _inactivityService;
        [Inject]
        private IBumperTilesLearningAnalyticsReporter _analyticsService;
        [Inject]
        private IHelpingHandService _helpingHand;
        [Inject]
        private IBumperTilesAudioManager _audioManager;
        [Inject]
        private BumperTilesAudio _audioKeys;
        [Inject]
        private IJsonService _jsonService;
        [Inject]
        private IAnimatedTextureFactory _animatedTextureFactory;
        [Inject]
        private IWaitPromiseService _waitPromiseService;

        //Serialized References
        [SerializeField]
        private Animator _bitsyAnimator;
        [SerializeField]
        private Animator _signAnimator;
        [SerializeField]
        private Transform _helpingHandPos;
        [SerializeField]
        private TextMeshPro _signLetter;
        [SerializeField]
        private BumperTilesCheckmark _checkmarkPrefab;
        [SerializeField]
        private TextAsset _blendValuesJson;
        [SerializeField]
        private TextAsset _animatedTextureSetupDataJson;

        //Properties
        public bool AllowInteractions { get; set; }

        //Internal
        private int _checkmarkIndex = 0;
        private List<BumperTilesCheckmark> _checkmarks = new List<BumperTilesCheckmark>();
        /// <summary>
        /// Filled by Init; SayLetter reads it, so SayLetter needs Init to have run.
        /// </summary>
        private BlendData _blendValues;

        //events
        public event OnBitsyTapped OnTapped;

        /// <summary>
        /// Listeners return a promise, but OnDragged discards the result of Invoke.
        /// </summary>
        public delegate IPromise OnBitsyTapped();

        /// <summary>
        /// roundCount is 1-based; 0 or a value above the number of node sets is out of range for
        /// _nodeSetParents.
        /// </summary>
        public void Init(int roundCount)
        {
            _draggableFactory.CreateDefault(gameObject).Dragged += OnDragged;

            foreach (var parent in _nodeSetParents[roundCount - 1].GetChildren())
            {
                var checkmark = GameObject.Instantiate(_checkmarkPrefab);
                // Parent first, then zero the local transform so each checkmark sits at its slot's
                // origin at unit scale, whatever the prefab stored.
                checkmark.transform.SetParent(parent);
                checkmark.transform.localPosition = Vector3.zero;
                checkmark.transform.localScale = Vector3.one;
                checkmark.transform.localEulerAngles = Vector3.zero;
                _checkmarks.Add(checkmark);
            }

            _blendValues = _jsonService.Deserialize<BlendData>(_blendValuesJson.text);
            var data = _jsonService.Deserialize<AnimatedTextureSetupData>(_animatedTextureSetupDataJson.text);
            _animatedTextureFactory.Create(gameObject, data).Run();
        }

        public void RaiseSign()
        {
            _audioManager.Play(_audioKeys.SFX_SignPickUp);
            _bitsyAnimator.SetTrigger("RaiseSign");
            _signAnimator.SetTrigger("RaiseSign");
        }

        public void ShowLetter(string letter)
        {
            _audioManager.Play(_audioKeys.SFX_SignFlip);
            _signLetter.text = letter;
            _signLetter.ForceMeshUpdate();
            // Only the first glyph's bounds are read, so the centering suits a one-character
            // letter.
            var charInfo = _signLetter.textInfo.characterInfo[0];
            // Half the gap between the glyph's absolute bottom and top y; for bottom -0.02 and top
            // 0.06 this gives (0.02 - 0.06) * 0.5 = -0.02, placing the letter at y 0.05.
            float letterOffset = (Mathf.Abs(charInfo.bottomLeft.y) - Mathf.Abs(charInfo.topRight.y)) * 0.5f;
            _signLetter.transform.localPosition = new Vector3(0f,
                                                            0.07f + letterOffset,
                                                            0.006f);
            // ShowLetter sets IsForward false and ShowRoundCount sets it true, on both animators
            // each time.
            _bitsyAnimator.SetBool("IsForward", false);
            _signAnimator.SetBool("IsForward", false);
        }

        public void ShowRoundCount()
        {
            _audioManager.Play(_audioKeys.SFX_SignFlip);
            _bitsyAnimator.SetBool("IsForward", true);
            _signAnimator.SetBool("IsForward", true);
        }

        public void AddCheckmark(bool correct)
        {
            _audioManager.Play(_audioKeys.SFX_Checkmark);
            // A call after every checkmark made in Init is lit indexes past the end of the list.
            _checkmarks[_checkmarkIndex].TurnOn(correct);
            _checkmarkIndex++;
        }

        public IPromise SayLetter(string letter)
        {
            _signLetter.transform.PopOpen(_signLetter.transform.localScale, 1.2f, 0.32f, 0f);
            // The blend value is set before the Speak trigger so the speaking state starts with
            // this letter's value.
            _bitsyAnimator.SetFloat("Blend", _blendValues.GetPhonemeBlendValue(letter));
            _bitsyAnimator.SetTrigger("Speak");
            _signAnimator.SetTrigger("Speak");
            return _audioManager.Play(_audioKeys.BitsyX, letter);
        }

        protected virtual void OnDragged(object sender, DraggableEventArgs args)
        {
            // Any drag event, not just a tap, restarts the inactivity timer.
            _inactivityService.RestartTimer();

            if (args.DragType == DraggableEventArgs.EventType.TAPPED)
            {
                // The tap is logged even when interactions are off, with the flag passed along.
                _analyticsService.Tap(args.PointerEventData.position, "Bitsy", AllowInteractions);

                if (AllowInteractions)
                    OnTapped?.Invoke();
            }
        }

        public IPromise TriggerRoundTransitionEnd()
        {
            _signAnimator.SetTrigger("CA");
            _bitsyAnimator.SetTrigger("CA");
            // The promise resolves after a fixed 1.58 second wait, not when the animation ends.
            return _waitPromiseService.Run(1.58f);
        }

        public void TriggerReset()
        {
            _bitsyAnimator.SetTrigger("Reset");
            _signAnimator.SetTrigger("Reset");
        }

        public void TriggerOutro()
        {
            _signAnimator.gameObject.SetActive(false);
            _bitsyAnimator.SetTrigger("Outro");
        }

        public void PointAt(Camera camera)
        {
            _helpingHand.Show(camera.WorldToScreenPoint(_helpingHandPos.transform.position), true);
        }
    }
}
