/*
 * A full-screen ordering quiz: the player drags shuffled options into drop slots and submits, and
 * the answer is correct only when every slot holds the item that belongs there. Setup hands each
 * option and slot the handlers below, so begin-drag, drop and release all come back through this
 * class. Those handlers keep option interactivity and the submit button in step with the slots,
 * and submit is enabled once every slot is filled. After a wrong answer, the first feedback
 * sequence clears slots from the first wrong one onward for a retry, and the second also moves
 * every option into its correct slot.
 */
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AudioService;
using CYDAVIK.AddressableLoadingFramework;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Zenject;
using Random = System.Random;

namespace CYDAVIK.TemplatesBookPlayer
{
    public class SequenceQuestion : QuizQuestion
    {
        /// <summary>
        /// Handlers lock or unlock all options together and compare entries by reference.
        /// </summary>
        [SerializeField] private List<SequenceOption> _answerOptions = new List<SequenceOption>();
        /// <summary>
        /// Only the sibling order of these entries changes; each needs a SequenceOption in its
        /// children, because the shuffle reads its sequence ID.
        /// </summary>
        [SerializeField] private List<GameObject> _answerBank = new List<GameObject>();
        /// <summary>
        /// Slot order is the answer order. WAF2Sequence puts the option with the i-th smallest
        /// sequence ID into slot i, so there must be at least as many slots as options.
        /// </summary>
        [SerializeField] private List<SequenceDropSlot> _dropSlots = new List<SequenceDropSlot>();
        
        [Header("Populated at build time")] 
        [SerializeField] private AssetReferenceT<AudioClip> _wafbAudioClip;
        [SerializeField] private AssetReferenceT<AudioClip> _wafb2Sequence1AudioClip;
        /// <summary>
        /// Parent for the dragged option, so that it can be made the last sibling and drawn above
        /// the rest.
        /// </summary>
        [SerializeField] private GameObject _dragZone;

        private Random _random = new Random();
        /// <summary>
        /// Delays in milliseconds, as UniTask.Delay takes them.
        /// </summary>
        private const int _secondDelay = 1000;
        private const int _halfSecondDelay = 500;
        private const int _pointThreeSecondDelay = 300;
        private const int _pointTwoSecondSelay = 200;

        public override QuizPresentationType PresentationType => QuizPresentationType.FullScreen;

        /// <summary>
        /// The bank is reordered before options and slots receive their callbacks.
        /// </summary>
        protected override void Setup()
        {
            ShuffelAnswerBank();

            foreach (var answerOption in _answerOptions)
            {
                answerOption.Initialize(AudioService, HandleAnswerSelectionSelected, HandleAnswerSelectionBeginDrag, HandleAnswerSelectionReleased);
            }

            foreach (var dropSlot in _dropSlots)
            {
                dropSlot.Initialize(AudioService, HandleAnswerSelectionDropped);
            }
        }

        /// <summary>
        /// Orders the bank by random keys and applies the order as sibling indices, then rejects an
        /// order that already looks solved. It subtracts each position from the sequence ID found
        /// there. If at most one distinct difference remains, the IDs rise by exactly one from left
        /// to right, and it shuffles again. Example: IDs 3,4,5 give differences 3,3,3, one distinct
        /// value, so it reshuffles; IDs 4,3,5 give 4,2,3 and the order is kept.
        /// </summary>
        private void ShuffelAnswerBank()
        {
            var randomizedAnswerBank = _answerBank.OrderBy(a => _random.Next()).ToList();
        
            for (int i = 0; i < randomizedAnswerBank.Count; i++)
            {
                randomizedAnswerBank[i].transform.SetSiblingIndex(i);
            }

            List<int> difference = new List<int>(_answerBank.Count);
        
            for (int i = 0; i < randomizedAnswerBank.Count; i++)
            {
                difference.Insert(i, randomizedAnswerBank[i].GetComponentInChildren<SequenceOption>().GetSequenceID());
            }

            if (!difference
                    .Select((i, j) => i - j)
                    .Distinct()
                    .Skip(1)
                    .Any())
            {
                ShuffelAnswerBank();
            }
        }
        
        /// <summary>
        /// True only when every slot reports its slotted item as correct; with no slots, All
        /// returns true.
        /// </summary>
        private bool CheckSequence()
        {
            bool isBankSorted = false;
            List<bool> checkList = new List<bool>(_answerOptions.Count);
        
            for (int i = 0; i < _dropSlots.Count; i++)
            {
                checkList.Insert(i, _dropSlots[i].IsSlottedItemCorrect());
            }

            if (checkList.All(c => c))
            {
                isBankSorted = true;
            }
            else
            {
                isBankSorted = false;
            }
        
            return isBankSorted;
        }

        /// <summary>
        /// True only when every slot reports an option slotted; with no slots it is true.
        /// </summary>
        private bool AllSlotsFilled()
        {
            bool allFilled = false;
            List<bool> checkList = new List<bool>(_dropSlots.Count);
        
            for (int i = 0; i < _dropSlots.Count; i++)
            {
                checkList.Insert(i, _dropSlots[i].IsAnswerOptionSlotted());
            }

            if (checkList.All(c => c))
            {
                allFilled = true;
            }
            else
            {
                allFilled = false;
            }
        
            return allFilled;
        }

        /// <summary>
        /// Analytics start before the base start runs, and options are enabled only after it
        /// completes. A cancelled start token ends the loop, so options after the current one stay
        /// locked.
        /// </summary>
        protected override async UniTask StartQuestion()
        {
            StartQuizAnalytics();
        
            await base.StartQuestion();

            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(true);

                if (StartSequenceCancellationToken.Token.IsCancellationRequested)
                {
                    break;
                }
            }
        }

        protected override async UniTask EndQuestion()
        {
            EndQuizAnalytics();
            await base.EndQuestion();
        }

        /// <summary>
        /// Any voice-over, including option audio, is cut before the selection sound plays,
        /// restarting it if already playing.
        /// </summary>
        private UniTask HandleAnswerSelectionSelected(SequenceOption answerSelection)
        {
            InterruptVO();
        
            AudioService.PlayAudio(
                SharedReferences.SelectionSFX,
                MixerGroupNames.MasteryVoice,
                MultiPlayHandlingType.Restart);

            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Ends a drag. All options are unlocked and slot highlights reset, and an option released
        /// outside a slot is dismissed with submit turned off.
        /// </summary>
        private UniTask HandleAnswerSelectionReleased(SequenceOption answerSelection, bool isOverDropSlot)
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(true);
            }

            foreach (var dropSlot in _dropSlots)
            {
                dropSlot.SetDefaultBackground();
            }
        
            if (!isOverDropSlot)
            {
                answerSelection.Dismiss();
                ToggleButton(SharedReferences.SubmitButton, false);
            }
        
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// AllSlotsFilled is evaluated before the option is unslotted, so it reflects the slots
        /// with this option still in place. The option is then removed from every slot and moved to
        /// the top of the drag zone, its last known slot position is cleared, and the other options
        /// are locked while slots get ready for a drop.
        /// </summary>
        private UniTask HandleAnswerSelectionBeginDrag(SequenceOption answerSelection)
        {
            ToggleButton(SharedReferences.SubmitButton, false, AllSlotsFilled());
            
            foreach (var dropSlot in _dropSlots)
            {
                dropSlot.UnSlotAnswerOption(answerSelection);
            }

            answerSelection.transform.SetParent(_dragZone.transform);
            answerSelection.transform.SetAsLastSibling();
        
            answerSelection.ClearLastKnownDropSlotPosition();
        
            foreach (var sequenceOption in _answerOptions)
            {
                if (sequenceOption != answerSelection)
                {
                    sequenceOption.ToggleInteractivity(false);
                }
            }
        
            foreach (var dropSlot in _dropSlots)
            {
                dropSlot.SetReadyForDrop();
            }
        
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// If the target slot already holds a different option, one of two things happens to that
        /// occupant. When the dragged option has a last known slot position, the occupant swaps
        /// into it while all options are locked; otherwise the occupant is dismissed and submit is
        /// turned off. The dragged option is then slotted, every option is unlocked, and submit is
        /// enabled exactly when all slots are filled.
        /// </summary>
        private async UniTask HandleAnswerSelectionDropped(SequenceOption answerSelection, SequenceOption previousSelection, SequenceDropSlot dropZone)
        {
            if (previousSelection != null && previousSelection != answerSelection)
            {
                if (answerSelection.GetLastKnowDropSlotPosition() != null)
                {
                    foreach (var sequenceOption in _answerOptions)
                    {
                        sequenceOption.ToggleInteractivity(false);
                    }
                    await previousSelection.Swap(answerSelection.GetLastKnowDropSlotPosition());
                    foreach (var sequenceOption in _answerOptions)
                    {
                        sequenceOption.ToggleInteractivity(true);
                    }
                }
                else
                {
                    await previousSelection.Dismiss();
                    ToggleButton(SharedReferences.SubmitButton, false);
                }
            }
        
            dropZone.SlotAnswerOption(answerSelection);
            
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(true);
            }
            
            ToggleButton(SharedReferences.SubmitButton, AllSlotsFilled(), AllSlotsFilled());
        }

        /// <summary>
        /// Option audio stops before the base voice-over interrupt runs.
        /// </summary>
        public override void InterruptVO()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.Interrupt();
            }

            base.InterruptVO();
        }
        
        protected override bool IsCurrentAnswerCorrect() => CheckSequence();
        
        /// <summary>
        /// The correct sound and the praise clip play one after the other, each awaited to its end.
        /// </summary>
        protected override async UniTask CorrectSequence()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(false);
            }

            await AudioService.PlayAudioUntilDone(
                SharedReferences.CorrectAnswerSFX,
                MixerGroupNames.MasteryVoice);
            await AudioService.PlayAudioUntilDone(
                SharedReferences.GreatJobAudio,
                MixerGroupNames.MasteryVoice);
        }

        /// <summary>
        /// Plays the incorrect sound and the build-time clip, clears slots from the first wrong one
        /// onward, then unlocks and deselects every option so the player can refill the cleared
        /// slots.
        /// </summary>
        protected override async UniTask WAF1Sequence()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(false);
            }

            await AudioService.PlayAudioUntilDone(
                SharedReferences.IncorrectAnswerSFX,
                MixerGroupNames.MasteryVoice);
            await AudioService.PlayAudioUntilDone(
                _wafbAudioClip,
                MixerGroupNames.MasteryVoice);
            
            await DismissIncorrectSequence();

            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(true);
                sequenceOption.Deselect();
            }
        }
        
        /// <summary>
        /// After the same sounds and clearing, it waits one second, plays the second clip and waits
        /// half a second. It then sorts options by sequence ID and, one at a time, swaps each into
        /// the slot of the same index and presents it, 200 ms apart. Example: options with IDs 2,
        /// 0, 1 fill slots 0, 1, 2 in the order ID 0, ID 1, ID 2.
        /// </summary>
        protected override async UniTask WAF2Sequence()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(false);
                sequenceOption.Deselect();
            }

            await AudioService.PlayAudioUntilDone(
                SharedReferences.IncorrectAnswerSFX,
                MixerGroupNames.MasteryVoice);
            await AudioService.PlayAudioUntilDone(
                _wafbAudioClip,
                MixerGroupNames.MasteryVoice);
            
            await DismissIncorrectSequence();
            
            await UniTask.Delay(_secondDelay);
            
            await AudioService.PlayAudioUntilDone(
                _wafb2Sequence1AudioClip,
                MixerGroupNames.MasteryVoice);

            await UniTask.Delay(_halfSecondDelay);
            
            List<SequenceOption> correctedAnswerOptionList = _answerOptions.OrderBy(a => a.GetSequenceID()).ToList();
            
            for (int i = 0; i < correctedAnswerOptionList.Count; i++)
            {
                await correctedAnswerOptionList[i].Swap(_dropSlots[i]);
                await correctedAnswerOptionList[i].Present();
                await UniTask.Delay(_pointTwoSecondSelay);
            }
            
            await UniTask.Delay(_pointThreeSecondDelay);
        }

        /// <summary>
        /// Scans slots left to right. Slots before the first wrong one keep their items; that slot
        /// and every later one are emptied, even if correct. Example: correct, wrong, correct keeps
        /// slot 0 and clears slots 1 and 2.
        /// </summary>
        private async UniTask DismissIncorrectSequence()
        {
            bool foundFirstLevenshtein = false;
            
            for (int i = 0; i < _dropSlots.Count; i++)
            {
                if (foundFirstLevenshtein)
                {
                    _dropSlots[i].GetSlottedItem()?.Dismiss();
                    _dropSlots[i].ClearSlot();
                    continue;
                }
                
                if (!_dropSlots[i].IsSlottedItemCorrect())
                {
                    foundFirstLevenshtein = true;
                    
                    _dropSlots[i].GetSlottedItem()?.Dismiss();
                    _dropSlots[i].ClearSlot();
                    continue;
                }
            }
            
            ToggleButton(SharedReferences.SubmitButton, false);
        }

        /// <summary>
        /// Options are locked before the base handler runs.
        /// </summary>
        protected override UniTask OnIDKClick()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.ToggleInteractivity(false);
            }
            
            return base.OnIDKClick();
        }

        /// <summary>
        /// Option audio is stopped and options locked before the base submit runs.
        /// </summary>
        protected override UniTask OnSubmitClick()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                sequenceOption.Interrupt();
                sequenceOption.ToggleInteractivity(false);
            }
            
            return base.OnSubmitClick();
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so base.Dispose still runs on a live
        /// object.
        /// </summary>
        public override void Dispose()
        {
            foreach (var sequenceOption in _answerOptions)
            {
                Destroy(sequenceOption.gameObject);
            }
        
            _answerOptions.Clear();
        
            Destroy(gameObject);
        
            base.Dispose();
        }
    }
}
