/*
 * Adapts the word-families sorting workspace to long and short vowel rounds. It loads a layout
 * chosen by the dropzone count, uses shuffled blurt draggables and replaces the second and third
 * wrong-answer feedback. SetupToy fills four parallel lists of anchors, highlights and back panels
 * by resolving 1-based formatted names. SetupDropzones then reads those lists by index, so
 * SetupToy must run first. Both feedback methods give the first active dropzone a different prompt
 * clip from the ones that follow it.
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
using System.Linq;
using UnityEngine;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingLongShortVowelsWorkspaceController : SortingWordFamiliesWorkspaceController
    {
        /// <summary>
        /// Resolver keys for the two-column and three-column layouts.
        /// </summary>
        protected const string _layout2 = "Screens_Layout_Blurts_2";
        protected const string _layout3 = "Screens_Layout_Blurts_3";

        protected override async UniTask SetupToy()
        {
            ICharacterResolver resolver;

            // Exactly two dropzones selects _layout2; any other count, such as 1 or 4, selects
            // _layout3.
            if (Data.Dropzones.Length == 2)
            {
                resolver = _animatedCharactersService.GetCharacterResolver(_layout2);

                // When the resolver is null, _layoutDirector keeps its previous value and nothing
                // is queued for destruction.
                if (resolver != null)
                {
                    await resolver.LoadAsset();
                    _layoutDirector = resolver.Character;
                    // This is an explicit cast, so a Character that is not a BaseCharacterDirector
                    // throws InvalidCastException here.
                    _destroyAtEnd.Add(((BaseCharacterDirector)resolver.Character).gameObject);
                }
            }
            else
            {
                resolver = _animatedCharactersService.GetCharacterResolver(_layout3);

                if (resolver != null)
                {
                    await resolver.LoadAsset();
                    _layoutDirector = resolver.Character;
                    _destroyAtEnd.Add(((BaseCharacterDirector)resolver.Character).gameObject);
                }
            }

            BaseCharacterResolver tileResolver;
            // The as cast yields null for a resolver that is not a BaseCharacterResolver, and the
            // null check then leaves the field unchanged.
            tileResolver = _animatedCharactersService.GetCharacterResolver(_tileAttachStartPos) as BaseCharacterResolver;

            if (tileResolver != null)
            {
                _tileAttachStart = tileResolver.transform;
            }

            tileResolver = _animatedCharactersService.GetCharacterResolver(_tileAttachEndPos) as BaseCharacterResolver;

            if (tileResolver != null)
            {
                _tileAttachParent = tileResolver.transform;
            }

            _dropzoneParents = new List<Transform>();
            _dropzoneLabelAttachPoints = new List<Transform>();
            _highlights = new List<GameObject>();
            _backPanels = new List<GameObject>();
            // Names are 1-based: index 0 formats each pattern with 1. A failed lookup adds nothing
            // instead of a null, so each name must resolve for every dropzone or later entries
            // move down one slot and stop lining up with Data.Dropzones.
            for (var index = 0; index < Data.Dropzones.Length; index++)
            {
                BaseCharacterResolver attach;

                attach = _animatedCharactersService.GetCharacterResolver(string.Format(_columnFormat, index + 1)) as BaseCharacterResolver;

                if (attach != null)
                {
                    _dropzoneParents.Add(attach.transform);
                }

                attach = _animatedCharactersService.GetCharacterResolver(string.Format(_labelAttachPointFormat, index + 1)) as BaseCharacterResolver;

                if (attach != null)
                {
                    _dropzoneLabelAttachPoints.Add(attach.transform);
                }

                attach = _animatedCharactersService.GetCharacterResolver(string.Format(_labelHighlightFormat, index + 1)) as BaseCharacterResolver;

                if (attach != null)
                {
                    _highlights.Add(attach.gameObject);
                }

                attach = _animatedCharactersService.GetCharacterResolver(string.Format(_labelBackPanelFormat, index + 1)) as BaseCharacterResolver;

                if (attach != null)
                {
                    _backPanels.Add(attach.gameObject);
                }
            }
        }

        /// <summary>
        /// The body matches the letter-pattern version. Each resolved column gets a SortingDropzone
        /// that is injected, set up from the dropzone data at the same index, registered for
        /// dropping and left with its label hidden.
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

        protected override async UniTask SetupDraggables()
        {
            // The blurt list is reset once, before any draggable view is created for this round.
            _blurtFactory.ResetRandomlyExhaustiveBlurtList();
            foreach (var draggableData in Data.Draggables)
            {
                var view = await CreateDraggableView(draggableData, SortingDraggableType.Blurt, _tileAttachParent);
                view.SetAudioService(_audioService, _runtimeDataService);
                _draggables.Add(view);
                // Every view starts hidden right after creation and is added to _draggables in
                // data order.
                view.Hide(true);
            }

            // Each element gets one fresh Guid as its sort key, so the order is random. The result
            // is a new list that includes any entries already in _draggables before this call.
            _draggables = _draggables.OrderBy(drag => Guid.NewGuid()).ToList();
        }
        /// <summary>
        /// index counts only active dropzones. With zones [inactive, A, B], A gets WAFB2_Audio and
        /// B gets WAFB2_Audio_B. Unlike the letter-pattern version, labels are highlighted but not
        /// shown here.
        /// </summary>
        protected override async UniTask WrongAnswerFeedbackTwo()
        {
            await _audioService.PlayAudioUntilDone("Sorting_WAFB_NiceTry");

            _dragAndDropService.ReturnPlacedDragItemsToOrigin();

            int index = 0;

            foreach (var dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);

                    // The two branches differ only in the prompt clip; the highlight and the
                    // dropzone clip sequence is the same in both.
                    if (index == 0)
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB2_Audio, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        dropzone.LabelHighlight(true);
                        await _audioService.PlayAudioUntilDone(dropzone.AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        await UniTask.Delay(1000);
                        dropzone.LabelHighlight(false);
                    }
                    else
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB2_Audio_B, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        dropzone.LabelHighlight(true);
                        await _audioService.PlayAudioUntilDone(dropzone.AudioAddressableKey, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                        await UniTask.Delay(1000);
                        dropzone.LabelHighlight(false);
                    }

                    index++;
                }
            }
        }

        /// <summary>
        /// Items return before the intro clip. Each active dropzone then hears WAFB3_Audio (first
        /// active) or WAFB3_Audio_B (the rest), followed by Organize and a 500 ms PlayAttached.
        /// These are awaited one dropzone at a time.
        /// </summary>
        protected override async UniTask WrongAnswerFeedbackThree()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await _audioService.PlayAudioUntilDone("Sorting_WAFB3_HereAreCorrectAnswers");

            int index = 0;

            foreach (var dropzone in _dropzones)
            {
                if (dropzone.gameObject.activeSelf)
                {
                    await UniTask.Delay(1000);

                    if (index == 0)
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB3_Audio, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                    }
                    else
                    {
                        await _audioService.PlayAudioUntilDone(Data.WAFB3_Audio_B, new List<string>() { _runtimeDataService.RuntimeData.AddressableRoundLabel });
                    }
                    
                    await UniTask.Delay(500);

                    dropzone.Organize();
                    await dropzone.PlayAttached(500);

                    index++;
                }
            }
        }
    }
}
