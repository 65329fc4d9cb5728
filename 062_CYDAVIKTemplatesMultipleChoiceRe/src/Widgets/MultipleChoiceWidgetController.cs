/*
 * Drives one multiple-choice question widget. It builds one interactive item per option through an
 * item controller picked by manipulative type, places each item with the layout manager, records
 * the player's selection, and plays highlight animations and feedback audio. OnInit has to run
 * before the answer, feedback and input members, because it creates _itemController and the round
 * label list they use. Feedback is requested by name through TriggerEvent, and each step plays a
 * generic voice-over picked by manipulative type before the round-specific clip from Data. Pause
 * and block events share two flags that together decide whether item buttons respond.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.ActivityFramework;
using CYDAVIK.AudioService;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesMultipleChoiceReading.Exceptions;
using CYDAVIK.TemplatesMultipleChoiceReading.RoundTemplates;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemController;
using CYDAVIK.TemplatesMultipleChoiceReading.Widgets.ItemFactory;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Zenject;

namespace CYDAVIK.TemplatesMultipleChoiceReading.Widgets
{
    public abstract class MultipleChoiceWidgetController<T> : WorkspaceController<T>, IMultipleChoiceWidgetController where T : MultipleChoiceWidgetData
    {
        /// <summary>
        /// Zenject calls this to fill the dependency fields, so OnInit and the feedback methods
        /// find them unset until it has run.
        /// </summary>
        [Inject]
        private void InjectDependencies(DiContainer container, ITemplatesAudioService audioService, GameBlockEvent gameBlockEvent,
            IRuntimeDataService runtimeDataService, ActivityEvents activityEvents)
        {
            _container = container;
            _audioService = audioService;
            _gameBlockEvent = gameBlockEvent;
            _runtimeDataService = runtimeDataService;
            _activityEvents = activityEvents;
        }
        
        /// <summary>
        /// Returns 3 when there are more than 3 options and 2 otherwise; for example, 4 options
        /// give 3, while 3 or 2 options give 2.
        /// </summary>
        public int GetMaxRetries => Data.MultipleChoiceOptions.Count > RetryCountNormal ? RetryCountNormal : RetryCountShort;

        /// <summary>
        /// Public entry that only forwards to the subclass's StartRound.
        /// </summary>
        public async UniTask OnStartRound()
        {
            await StartRound();
        }
        
        protected abstract UniTask StartRound();
        
        /// <summary>
        /// Override this method to play a new VO
        /// when WAF1 plays. This method should return false
        /// if no new audio should be played for WAF1.
        /// </summary>
        protected virtual bool GetWafbVoOne(out string vo)
        {
            // All three known types map to the same key; an unknown type logs a warning and
            // returns false, so WrongAnswerFeedbackOne plays only the clip from Data.
            switch (Data.ManipulativeType)
            {
                case ManipulativeType.Blurt:
                    vo = "Global_WAF1_HmmThatsNotRight";
                    return true;
                case ManipulativeType.TextTile:
                    vo = "Global_WAF1_HmmThatsNotRight";
                    return true;
                case ManipulativeType.Image:
                    vo = "Global_WAF1_HmmThatsNotRight";
                    return true;
                default:
                    Debug.LogWarning($"Unrecognized manipulative type: {Data.ManipulativeType}");
                    vo = null;
                    return false;
            }
        }
        
        /// <summary>
        /// Override this method to play a new VO
        /// when WAF2 plays. This method should return false
        /// if no new audio should be played for WAF2.
        /// </summary>
        protected virtual bool GetWafbVoTwo(out string vo)
        {
            // Same pattern for the second wrong attempt; false leaves only the clip fallback chain
            // in WrongAnswerFeedbackTwo.
            switch (Data.ManipulativeType)
            {
                case ManipulativeType.Blurt:
                    vo = "Global_WAF2_NotQuite";
                    return true;
                case ManipulativeType.TextTile:
                    vo = "Global_WAF2_NotQuite";
                    return true;
                case ManipulativeType.Image:
                    vo = "Global_WAF2_NotQuite";
                    return true;
                default:
                    Debug.LogWarning($"Unrecognized manipulative type: {Data.ManipulativeType}");
                    vo = null;
                    return false;
            }
        }
        /// <summary>
        /// Override this method to play a new VO
        /// when WAF3 plays. This method should return false
        /// if no new audio should be played for WAF3.
        /// </summary>
        protected virtual bool GetWafbVoThree(out string vo)
        {
            // Same pattern for the third wrong attempt, read by WrongAnswerFeedbackThree.
            switch (Data.ManipulativeType)
            {
                case ManipulativeType.Blurt:
                    vo = "Global_WAF3_LetsTryThisTogether";
                    return true;
                case ManipulativeType.TextTile:
                    vo = "Global_WAF3_LetsTryThisTogether";
                    return true;
                case ManipulativeType.Image:
                    vo = "Global_WAF3_LetsTryThisTogether";
                    return true;
                default:
                    Debug.LogWarning($"Unrecognized manipulative type: {Data.ManipulativeType}");
                    vo = null;
                    return false;
            }
        }

        /// <summary>
        /// Overridable SFX keys; they are always loaded without round labels, as shared sounds.
        /// </summary>
        protected virtual string CorrectAnswerSfxKey => "sfx_CA";
        protected virtual string WrongAnswerSfxKey => "sfx_WA";

        private DiContainer _container;
        private ITemplatesAudioService _audioService;
        private GameBlockEvent _gameBlockEvent;
        protected IRuntimeDataService _runtimeDataService;
        private ActivityEvents _activityEvents;
        /// <summary>
        /// Holds only the runtime data's round label; it is passed for round-specific clips, while
        /// shared sounds pass null instead.
        /// </summary>
        private List<string> _roundLabels;
        /// <summary>
        /// The last clip started without waiting; it is stopped before the next such clip, and its
        /// complete or stopped listener clears it.
        /// </summary>
        private SoundPlayInstance _currentSound;
        /// <summary>
        /// Option voice-over is tracked apart from _currentSound, so a new click stops only the
        /// previous option clip.
        /// </summary>
        private SoundPlayInstance _selectionSound;
        /// <summary>
        /// Set on click and read by IsCorrect and WrongAnswerFeedbackTwo, so both need a click to
        /// have happened first.
        /// </summary>
        private MultipleChoiceInteractiveOption _selectedOption;
        protected IMultipleChoiceItemController _itemController;
        /// <summary>
        /// Assigned in the Unity inspector; InitItemController throws if it is missing.
        /// </summary>
        [SerializeField] private MultipleChoiceWidgetLayoutManager _multipleChoiceWidgetLayoutManager;
        
        protected abstract Vector3 ItemScale { get; }

        private const int RetryCountNormal = 3;
        private const int RetryCountShort = 2;
        /// <summary>
        /// Milliseconds that TriggerEvent waits after every event.
        /// </summary>
        private const int HalfSecondDelay = 500;

        /// <summary>
        /// Raised on each item click before the option voice-over starts, so listeners can stop the
        /// prompt.
        /// </summary>
        public event Action InteruptPromptVOEvent; 

        /// <summary>
        /// The item controller is built before the event registrations, so it exists when a pause
        /// or block event reaches OnPauseOrBlock.
        /// </summary>
        protected override async UniTask OnInit()
        {
            await InitItemController();
            
            _gameBlockEvent.Register(OnGameBlockRaiseEvent);
            _activityEvents.PauseEvent.Register(OnPauseEventRaised);
            _roundLabels = new List<string>
            {
                _runtimeDataService.RuntimeData.AddressableRoundLabel
            };
        }

        protected virtual async UniTask InitItemController()
        {
            // The default case logs an error and leaves _itemController unassigned.
            switch (Data.ManipulativeType)
            {
                case ManipulativeType.Blurt:
                    _itemController = _container.Instantiate<BlurtMultipleChoiceItemController>();
                    break;
                case ManipulativeType.TextTile:
                    _itemController = _container.Instantiate<TilesMultipleChoiceItemController>();
                    break;
                case ManipulativeType.Image:
                    _itemController = _container.Instantiate<ImageMultipleChoiceItemController>();
                    break;
                default:
                    Debug.LogError("Unsupported manipulative type.");
                    break;
            }

            if (_multipleChoiceWidgetLayoutManager == null)
            {
                throw new MultipleChoiceLayoutMissingManagerException();
            }
            
            // The layout is picked by option count, so Init gets the count before any item is
            // placed.
            _multipleChoiceWidgetLayoutManager.Init(Data.MultipleChoiceOptions.Count);
            _itemController.Init(transform, OnItemClicked);
            List<UniTask> itemTasks = new List<UniTask>();

            // Each item is created on the widget's own layer.
            string currentLayer = LayerMask.LayerToName(gameObject.layer);
            
            // Starts at -1 so the first ++index gives 0; each creation call takes the next value,
            // for example 0, 1, 2 for three options.
            int index = -1;
            foreach (var option in Data.MultipleChoiceOptions)
            {
                // Items are created concurrently and hidden as they arrive, so none is shown
                // before it has been placed.
                itemTasks.Add(UniTask.Create(async () =>
                {
                    Transform itemTransform = (await _itemController.CreateNewItem(option, ++index, currentLayer, ItemScale)).transform;
                    itemTransform.gameObject.SetActive(false);
                }));
            }

            // Waits for every creation, then hands the full item set to AllItemsCreatedArrangeThem
            // with ManipulativeSpawnOrder.
            await UniTask.WhenAll(itemTasks);
            _itemController.AllItemsCreatedArrangeThem(Data.ManipulativeSpawnOrder);
            
            // Items are placed in the order of _itemController.Items; each placement parents the
            // item, so the layout manager's child count picks the next anchor before the item is
            // shown.
            foreach (MultipleChoiceInteractiveOption item in _itemController.Items)
            {
                _multipleChoiceWidgetLayoutManager.PlaceItemOntoWorkspace(item.transform);
                item.gameObject.SetActive(true);
            }
        }
        
        private async UniTask LoadAndPlayAudio(string addressableKey, MixerGroupNames audioChannel, bool waitForAudioToFinish, bool roundSpecificSound = true)
        {
            // A null or empty key returns silently, so the feedback methods can pass optional
            // clips unchecked.
            if (string.IsNullOrEmpty(addressableKey))
            {
                return;
            }

            // Round-specific clips pass the round label list; shared ones pass null.
            var roundSpecificLabels = roundSpecificSound ? _roundLabels : null;
            
            // Waited clips go through PlayAudioUntilDone and are not tracked in _currentSound.
            if (waitForAudioToFinish)
            {
                await _audioService.PlayAudioUntilDone(addressableKey, roundSpecificLabels, audioChannel);
            }
            else
            {
                // Only one non-waited clip plays at a time; the previous one is stopped first.
                if (_currentSound != null)
                {
                    _currentSound.Stop();
                }
                
                SoundPlayInstance sound = await _audioService.PlayAudio(addressableKey, roundSpecificLabels, audioChannel);
                _currentSound = sound;

                // Both listeners clear _currentSound once the clip ends or is stopped; a null
                // instance means loading failed, and the method throws.
                if (_currentSound != null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
                else
                {
                    throw new MultipleChoiceFailedToLoadAddressableAudioException(addressableKey);
                }
            }
        }

        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _currentSound = null;
        }

        public override bool IsInputValid() => true;

        /// <summary>
        /// Compares the selected option's AnswerValue with Data.CorrectAnswer as strings; it reads
        /// _selectedOption, so a click must come first.
        /// </summary>
        public override bool IsCorrect() => _selectedOption.MultipleChoiceOption.AnswerValue == Data.CorrectAnswer;

        public override async UniTask OnHighlightCorrectAnswer()
        {
            // The animation and the SFX run at once; the task ends when both finish.
            await UniTask.WhenAll(_itemController.PlayCorrectAnswerAnimation(),
                LoadAndPlayAudio(CorrectAnswerSfxKey, MixerGroupNames.SFX, true, false));
        }

        public override async UniTask OnHighlightWrongAnswer()
        {
            await UniTask.WhenAll(_itemController.PlayWrongAnswerAnimation(),
                LoadAndPlayAudio(WrongAnswerSfxKey, MixerGroupNames.SFX, true, false));
            
            // Non-image items reset their animations after the wrong highlight, while image items
            // keep theirs.
            if (Data.ManipulativeType != ManipulativeType.Image)
            {
                _itemController.ResetTheAnimations();
            }
        }
        
        public void ResetHighlightAnimations()
        {
            _itemController.ResetTheAnimations();
        }

        public override async UniTask ShowCorrectAnswer()
        {
            await _itemController.HighlightCorrectAnswer(Data.CorrectAnswer);
        }
        
        protected virtual void OnItemClicked(MultipleChoiceInteractiveOption option)
        {
            // Order: store and mark the selection, interrupt the prompt voice-over, start the
            // option voice-over, then report the input change.
            _selectedOption = option;
            _selectedOption.SelectItem();
            
            InteruptPromptVOEvent?.Invoke();
            // Not awaited, so the clip keeps playing while the input change is reported.
            PlaySelectionAudioClip(option.MultipleChoiceOption.VoiceOverAudio);
            InvokeOnInputChange();
        }

        private async void PlaySelectionAudioClip(string audioClipKey)
        {
            // The previous option clip stops even when the new key is empty, so clicking an option
            // that has no voice-over silences the last one.
            if (_selectionSound != null)
            {
                _selectionSound.Stop();
            }
            
            if (!string.IsNullOrEmpty(audioClipKey))
            {
                // Played on the VO channel with the round labels.
                var sfxSound = await _audioService.PlayAudio(audioClipKey, _roundLabels, MixerGroupNames.VO);
                _selectionSound = sfxSound;
                _selectionSound.AddSoundCompleteListener(OnSelectionSoundCompleteOrStopped);
                _selectionSound.AddSoundStoppedListener(OnSelectionSoundCompleteOrStopped);
            }
        }
        
        private void OnSelectionSoundCompleteOrStopped(SoundPlayInstance soundPlayInstance)
        {
            _selectionSound = null;
        }

        /// <summary>
        /// Pause and block are kept apart, so clearing one does not re-enable buttons while the
        /// other still holds.
        /// </summary>
        private bool _isPaused;
        private bool _isBlocked;
        
        private void OnGameBlockRaiseEvent(bool isBlocked)
        {
            _isBlocked = isBlocked;
            OnPauseOrBlock();
        }

        private void OnPauseEventRaised(bool isPaused)
        {
            _isPaused = isPaused;
            OnPauseOrBlock();
        }
        
        private void OnPauseOrBlock()
        {
            // Buttons are enabled only when neither flag is set; for example, paused true with
            // blocked false gives false, and after unpausing it gives true.
            var newEnableButtons = !_isBlocked && !_isPaused;
            _itemController.EnableButtons = newEnableButtons;
        }

        public override async UniTask OnReset()
        {
            
        }

        protected override async UniTask OnDeinit()
        {
            // Releases the items and undoes the two registrations made in OnInit.
            _itemController.Deinit();
            _gameBlockEvent.DeRegister(OnGameBlockRaiseEvent);
            _activityEvents.PauseEvent.DeRegister(OnPauseEventRaised);
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            // Unrecognised event names play nothing but still wait the delay below.
            switch (eventName)
            {
                case "CorrectAnswerFeedback":
                    await CorrectAnswerFeedback();
                    break;
                case "WrongAnswerFeedbackOne":
                    await WrongAnswerFeedbackOne();
                    break;
                case "WrongAnswerFeedbackTwo":
                    await WrongAnswerFeedbackTwo();
                    break;
                case "WrongAnswerFeedbackThree":
                    await WrongAnswerFeedbackThree();
                    break;
            }

            // Every call ends with this 500 ms pause, whatever event was played.
            await UniTask.Delay(HalfSecondDelay);
        }

        private async UniTask CorrectAnswerFeedback()
        {
            // Stays empty for unlisted types, and LoadAndPlayAudio then skips it.
            string waca = "";
            
            switch (Data.ManipulativeType)
            {
                case ManipulativeType.Blurt:
                    waca = "Global_CAF_Thats_right";
                    break;
                case ManipulativeType.TextTile:
                    waca = "Global_CAF_Thats_right";
                    break;
                case ManipulativeType.Image:
                    waca = "Global_CAF_Thats_right";
                    break;
            }
            
            // Not awaited, so the highlight runs while the voice-over plays.
            ShowCorrectAnswer();
            // The generic voice-over without round labels plays first, then the round-specific
            // feedback clip; each finishes before the next starts.
            await LoadAndPlayAudio(waca, MixerGroupNames.VO, true, false);
            await LoadAndPlayAudio(Data.CorrectAnswerFeedbackAudioAddressableKey, MixerGroupNames.VO, waitForAudioToFinish:true);
        }

        private async UniTask WrongAnswerFeedbackOne()
        {
            // Non-image items are reset before the voice-over starts.
            if (Data.ManipulativeType != ManipulativeType.Image)
            {
                _itemController.ResetTheAnimations();
            }
            
            if (GetWafbVoOne(out string vo))
            {
                await LoadAndPlayAudio(vo, MixerGroupNames.VO, true, false);
            }
            // Round-specific clip from Data, skipped when empty.
            await LoadAndPlayAudio(Data.WrongAnswerFeedbackOneAudioAddressableKey, MixerGroupNames.VO, waitForAudioToFinish:true);
        }
        
        private async UniTask WrongAnswerFeedbackTwo()
        {
            if (Data.ManipulativeType != ManipulativeType.Image)
            {
                _itemController.ResetTheAnimations();
            }
            
            if (GetWafbVoTwo(out string vo))
            {
                await LoadAndPlayAudio(vo, MixerGroupNames.VO, true, false);
            }
            // Priority: the selected option's own clip, then the clip from Data, then
            // WrongAnswerSfxKey played on the VO channel without round labels.
            if (!string.IsNullOrEmpty(_selectedOption.MultipleChoiceOption.WrongAnswerFeedbackTwoAudioAddressableKey))
            {
                await LoadAndPlayAudio(_selectedOption.MultipleChoiceOption.WrongAnswerFeedbackTwoAudioAddressableKey, MixerGroupNames.VO, true);
            }
            else if (!string.IsNullOrEmpty(Data.WrongAnswerFeedbackTwoAudioAddressableKey))
            {
                await LoadAndPlayAudio(Data.WrongAnswerFeedbackTwoAudioAddressableKey, MixerGroupNames.VO, waitForAudioToFinish:true);
            }
            else
            {
                await LoadAndPlayAudio(WrongAnswerSfxKey, MixerGroupNames.VO, true, false);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace the whole third feedback step.
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackThree()
        {
            if (Data.ManipulativeType != ManipulativeType.Image)
            {
                _itemController.ResetTheAnimations();
            }

            if (GetWafbVoThree(out string vo))
            {
                await LoadAndPlayAudio(vo, MixerGroupNames.VO, true, false);
            }
            // Resets animations for every type here, Image included, before revealing the answer.
            _itemController.ResetTheAnimations();
            // Not awaited, so the highlight runs alongside the final clip.
            ShowCorrectAnswer();
            await LoadAndPlayAudio(Data.WrongAnswerFeedbackThreeAudioAddressableKey, MixerGroupNames.VO, waitForAudioToFinish:true);
        }
    }
}
