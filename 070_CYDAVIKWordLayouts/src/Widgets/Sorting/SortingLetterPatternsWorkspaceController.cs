/*
 * Adapts the word-families sorting workspace to letter-pattern rounds by replacing dropzone setup
 * and the first two wrong-answer feedback steps. SetupDropzones turns each column transform into a
 * SortingDropzone with its label hidden. It reads four parallel lists and Data.Dropzones by the
 * same index, so those lists must already be filled and aligned. Both feedback methods play fixed
 * clips and send placed items back to their origins. They then walk the active dropzones in list
 * order, skipping inactive ones.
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
    public class SortingLetterPatternsWorkspaceController : SortingWordFamiliesWorkspaceController
    {
        /// <summary>
        /// Data.Dropzones[index] pairs with the column at the same position, so every list indexed
        /// here needs at least _dropzoneParents.Count entries.
        /// </summary>
        protected override async UniTask SetupDropzones()
        {
            _dropzones = new List<SortingDropzone>();

            for (int index = 0; index < _dropzoneParents.Count; index++)
            {
                var dropzone = _dropzoneParents[index].gameObject.AddComponent<SortingDropzone>();
                // Injection comes before Setup so the new component's dependencies are in place
                // when Setup uses them.
                _container.Inject(dropzone);
                await dropzone.Setup(Data.Dropzones[index], SortingDropzoneType.Image, _dropzoneLabelAttachPoints[index], _dropzoneParents[index], _highlights[index], _backPanels[index], false);

                // Registering the dropzone lets dragged items be dropped on it; its label stays
                // hidden until the second wrong-answer feedback reveals it.
                _dragAndDropService.RegisterDropZone<SortingDropzone>(dropzone.gameObject, new DropZoneData(), dropzone.transform);
                dropzone.ShowLabel(false);
                _dropzones.Add(dropzone);
            }
        }

        protected override async UniTask WrongAnswerFeedbackOne()
        {
            await _audioService.PlayAudioUntilDone("Sorting_LetterPattern_WAF1_Nicetry");
            var correctAnswers = false;

            // The check runs before ReturnPlacedDragItemsToOrigin so it still sees the player's
            // placements; it stops at the first active dropzone holding a correct answer.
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
                // The partial-correct highlight and clip play only when at least one active
                // dropzone had a correct answer; the continue clip plays in either case.
                await UniTask.Delay(1000);

                OnHighlightCorrectAnswer(false);

                await _audioService.PlayAudioUntilDone("Sorting_LetterPattern_WAF1_PartialCorrect");
            }

            await UniTask.Delay(1000);
            await _audioService.PlayAudioUntilDone("Sorting_LetterPattern_WAF1_Continue");
        }

        protected override async UniTask WrongAnswerFeedbackTwo()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry");

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(1000);

            // The round clip loads under the round's addressable label; each active dropzone then
            // has its label shown and highlighted while its own clip plays, and the label stays
            // visible after the highlight is cleared.
            await _audioService.PlayAudioUntilDone(Data.WAFB2_Audio, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
            foreach (var dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);

                    dropzone.ShowLabel(true);
                    dropzone.LabelHighlight(true);

                    await _audioService.PlayAudioUntilDone(dropzone.AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });

                    await UniTask.Delay(1000);

                    dropzone.LabelHighlight(false);
                }
            }
        }
    }
}
