/*
 * Adapts the word-families sorting workspace to syllable-pattern rounds. Dropzone setup matches
 * the letter-pattern version. Correct and first wrong-answer feedback prefer clips named in the
 * round data and fall back to fixed global clips when those fields are null or empty. Round clips
 * load under the round's addressable label, and the fallbacks load without one. The second and
 * third wrong-answer feedback use per-dropzone clip keys in list order and skip inactive
 * dropzones.
 */
using CYDAVIK.AnimatedCharacters.Directors;
using CYDAVIK.AnimatedCharacters.Resolvers;
using CYDAVIK.AnimatedCharacters.Resolvers.Mono;
using CYDAVIK.AudioService;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.TemplatesCommon.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingSyllablePatternsWorkspaceController : SortingWordFamiliesWorkspaceController
    {
        /// <summary>
        /// Each column becomes an injected SortingDropzone set up from the dropzone data at the
        /// same index, registered for dropping, with its label hidden. The four parallel lists must
        /// hold at least _dropzoneParents.Count entries.
        /// </summary>
        protected override async UniTask SetupDropzones()
        {
            _dropzones = new List<SortingDropzone>();

            for (int index = 0; index < _dropzoneParents.Count; index++)
            {
                var dropzone = _dropzoneParents[index].gameObject.AddComponent<SortingDropzone>();
                _container.Inject(dropzone);
                await dropzone.Setup(Data.Dropzones[index], SortingDropzoneType.Image, _dropzoneLabelAttachPoints[index], _dropzoneParents[index], _highlights[index], _backPanels[index], false);

                _dragAndDropService.RegisterDropZone<SortingDropzone>(dropzone.gameObject, new DropZoneData(), dropzone.transform);
                dropzone.ShowLabel(false);
                _dropzones.Add(dropzone);
            }
        }

        protected override async UniTask CorrectAnswerFeedback()
        {
            // A null or empty CAFB_Audio falls back to the global clip, so rounds without a custom
            // correct-answer clip still get feedback.
            if (!string.IsNullOrEmpty(Data.CAFB_Audio))
            {
                await _audioService.PlayAudioUntilDone(Data.CAFB_Audio, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            }
            else
            {
                await _audioService.PlayAudioUntilDone("Sorting_CAF_Global");
            }
        }

        protected override async UniTask WrongAnswerFeedbackOne()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry");
            var correctAnswers = false;

            // This scan runs before items are returned so it sees the current placements; it stops
            // at the first active dropzone with a correct answer.
            foreach (var drop in _dropzones)
            {
                if (drop.gameObject.activeSelf)
                {
                    if (drop.HasCorrectAnswer())
                    {
                        correctAnswers = true;
                        break;
                    }
                }
            }

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();

            if (correctAnswers)
            {
                await UniTask.Delay(1000);

                OnHighlightCorrectAnswer(false);

                // The partial clip plays only when some answer was correct. Each of the two clips
                // independently uses its round-data key if that key is non-empty, else its global
                // fallback.
                if (!string.IsNullOrEmpty(Data.WAFB1_Audio_Partial))
                {
                    await _audioService.PlayAudioUntilDone(Data.WAFB1_Audio_Partial, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                }
                else
                {
                    await _audioService.PlayAudioUntilDone("Sorting_WAFB1_PartialCorrect");
                }
            }

            await UniTask.Delay(1000);
            if (!string.IsNullOrEmpty(Data.WAFB1_Audio_Continue))
            {
                await _audioService.PlayAudioUntilDone(Data.WAFB1_Audio_Continue, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            }
            else
            {
                await _audioService.PlayAudioUntilDone("Sorting_WAFB1_Continue");
            }

        }

        /// <summary>
        /// For each active dropzone, the label and border light up together while its WAFB2 clip
        /// plays, then both clear. Each zone adds 1000 ms before and 500 ms after, so three active
        /// zones add 4500 ms of pauses on top of the audio.
        /// </summary>
        protected override async UniTask WrongAnswerFeedbackTwo()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry");

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            foreach (var dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);

                    dropzone.LabelHighlight(true);
                    dropzone.BorderHighlight(true);

                    await _audioService.PlayAudioUntilDone(dropzone.WAFB2AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });

                    dropzone.LabelHighlight(false);
                    dropzone.BorderHighlight(false);

                    await UniTask.Delay(500);
                }
            }
        }

        /// <summary>
        /// Items return between the two fixed intro clips. Each active dropzone then has its label
        /// highlighted during its WAFB3 clip, is organized and plays its attached items for 500 ms.
        /// Each step is awaited before the next dropzone starts.
        /// </summary>
        protected override async UniTask WrongAnswerFeedbackThree()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry");

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();

            await _audioService.PlayAudioUntilDone("Sorting_WAFB3_LetsDoThisTogether");

            foreach (var dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);

                    dropzone.LabelHighlight(true);

                    await _audioService.PlayAudioUntilDone(dropzone.WAFB3AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });

                    await UniTask.Delay(500);

                    dropzone.LabelHighlight(false);

                    dropzone.Organize();
                    await dropzone.PlayAttached(500);
                }
            }
        }
    }
}
