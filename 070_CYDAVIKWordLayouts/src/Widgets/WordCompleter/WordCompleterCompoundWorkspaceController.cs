/*
 * Builds a compound-word round at init. It registers raycast drag and drop under the
 * Drag2DOrthographic layer, sets up the prefix and suffix parts, and lays shuffled choices onto
 * the choice anchors as drag items, all in one random tile color. Input is blocked from init until
 * PlayPrompt has played, and GameBlockEvent drives the drag service's Interactable flag. Validity
 * and correctness are read from the open drop zones that OpenParts yields. Feedback events replay
 * audio and return placed tiles; on the third wrong answer, matching unplaced choices are moved
 * into the open zones, and OnDeinit undoes the registrations.
 */
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.TilesService.Data;
using CYDAVIK.Reading.TilesService.Helpers;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.TileComponents.WordCompleter;
using Cysharp.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace CYDAVIK.WordLayouts.Widgets.WordCompleter
{
    /// <summary>
    /// Compound word completion: the prefilled part (prefix or suffix) is shown as a tile, and the
    /// learner drags a choice into each part that is not prefilled. Correct when every open part
    /// holds exactly its correct text.
    /// </summary>
    public class WordCompleterCompoundWorkspaceController : WorkspaceController<WordCompleterCompoundWorkspaceData>
    {
        /// <summary>
        /// Gets a 2D physics raycaster in OnInit, and all of this layer's raycasters are removed in
        /// OnDeinit.
        /// </summary>
        private const string LayerName = "Activity2DOrthographic";

        /// <summary>
        /// Passed to every tile's CreateTile to scale the size picked from the text length.
        /// </summary>
        [SerializeField] private float _tileSizeMultiplier = 50f;
        [SerializeField] private WCTileDropzone _prefixDropZone;
        [SerializeField] private WCTileDropzone _suffixDropZone;
        [SerializeField] private WCTileAnchor _prefixTileAnchor;
        [SerializeField] private WCTileAnchor _suffixTileAnchor;
        /// <summary>
        /// If there are more anchors than choices, the extra anchors are deactivated; if there are
        /// fewer, the surplus choices are never shown.
        /// </summary>
        [SerializeField] private List<WCTileAnchor> _availableTileAnchors;

        private GameBlockEvent _gameBlockEvent;
        private IDragAndDropService _dragAndDropService;
        private ITemplatesAudioService _audioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        /// <summary>
        /// Resolved once in OnInit, so every tile of the round shares one color.
        /// </summary>
        private readonly ExhaustiveRandomColorPicker _colorPicker = new ExhaustiveRandomColorPicker();
        private TileMaterialColor _roundTileColor;

        [Zenject.Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService,
            ITemplatesAudioService audioService, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _audioService = audioService;
            _cameraUtilities = cameraUtilitiesProvider;
        }

        /// <summary>
        /// The open parts, each with the text it must hold.
        /// </summary>
        private IEnumerable<(WCTileDropzone zone, string answer)> OpenParts()
        {
            // If both parts are prefilled, nothing is yielded and All over the empty sequence is
            // true, so IsInputValid and IsCorrect both hold.
            if (!Data.PrefixPrefilled) yield return (_prefixDropZone, Data.CorrectPrefix);
            if (!Data.SuffixPrefilled) yield return (_suffixDropZone, Data.CorrectSuffix);
        }

        protected override async UniTask OnInit()
        {
            // The handler mirrors each block state onto the drag service's Interactable flag.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);
            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(
                _cameraUtilities.GetRootParentTransformForCameraLayer("Drag2DOrthographic"),
                PlaceTheAnswerHelper.CreateDragDropSchemaConfigurationObject());
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);
            // Input stays blocked until PlayPrompt has played.
            _gameBlockEvent.RaiseEvent(true);
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer(LayerName, PhysicsRaycasterType.Raycaster2D);
            await _audioService.Initialize();
            // Must come before SetupPart and the choice loop, since CreateTile reads
            // _roundTileColor.
            _roundTileColor = _colorPicker.ResolveRandomColor(TileMaterialColor.Random);

            // The prefix is set up before the suffix, and each call makes either a tile or a drop
            // zone for its part, never both.
            await SetupPart(Data.PrefixPrefilled, Data.CorrectPrefix, _prefixTileAnchor, _prefixDropZone);
            await SetupPart(Data.SuffixPrefilled, Data.CorrectSuffix, _suffixTileAnchor, _suffixDropZone);

            // Shuffles a copy, so Data.Choices keeps its order for the later lookups by Value.
            var choices = Data.Choices.ToArray();
            PlaceTheAnswerHelper.ShuffleArray(choices);
            for (var i = 0; i < _availableTileAnchors.Count; i++)
            {
                var anchor = _availableTileAnchors[i];
                // E.g. with 4 anchors and 3 choices, anchors 0 to 2 get a tile plus a drag item
                // keyed by the choice Value, and anchor 3 is hidden and skipped.
                anchor.gameObject.SetActive(i < choices.Length);
                if (i >= choices.Length) continue;
                await CreateTile(anchor, new TileTextData(choices[i].Value, choices[i].Sound, choices[i].Phoneme));
                _dragAndDropService.RegisterDragItem<DefaultDragItem>(anchor.gameObject, choices[i].Value);
            }
        }

        /// <summary>
        /// A prefilled part shows its text on the anchor; an open part gets its drop zone instead.
        /// </summary>
        private async UniTask SetupPart(bool prefilled, string text, WCTileAnchor anchor, WCTileDropzone dropZone)
        {
            anchor.gameObject.SetActive(prefilled);
            dropZone.gameObject.SetActive(!prefilled);
            // A prefilled tile carries the completed-word audio, where choice tiles carry their
            // own sound and phoneme.
            if (prefilled)
                await CreateTile(anchor, new TileTextData(text, Data.CompletedWordAudio));
            else
                _dragAndDropService.RegisterDropZone<WCTileDropzone>(dropZone.gameObject, new DropZoneData());
        }

        private UniTask CreateTile(WCTileAnchor anchor, TileTextData textData)
        {
            // The size is chosen from the text's character count and scaled by
            // _tileSizeMultiplier.
            return anchor.CreateTile(textData, TileHelpers.GetTileSizeBasedOnTextLength(textData.Text.Length), true,
                _tileSizeMultiplier, _roundTileColor);
        }

        public async UniTask PlayPrompt(CancellationToken cancellationToken = default)
        {
            // Plays the global prompt, then the meaning prompt, skipping null or empty keys; if
            // both are empty, it only unblocks.
            foreach (var key in new[] { Data.GlobalPrompt, Data.WordMeaningPrompt }.Where(k => !string.IsNullOrEmpty(k)))
            {
                await _audioService.PlayAudioUntilDone(key, null, MixerGroupNames.VO, cancellationToken: cancellationToken);
            }
            // Unblocks only after the prompts finish; OnReset is the only other place in this
            // class that lifts the block.
            _gameBlockEvent.RaiseEvent(false);
        }

        private void OnViewInputChange(IDragItem dragItem, IDropZone dropZone)
        {
            InvokeOnInputChange();
        }

        public override bool IsInputValid()
        {
            // Valid once every open zone is full, whichever choice it holds.
            return OpenParts().All(part => part.zone.IsFull);
        }

        public override bool IsCorrect()
        {
            // Uses ordinal, case-sensitive equality, so with the answer "ball", a tile reading
            // "Ball" is wrong.
            return OpenParts().All(part => part.zone.IsFull && part.zone.TileAnchor.InstancedTile.Text == part.answer);
        }

        public override UniTask OnHighlightWrongAnswer()
        {
            // Blocks input and cancels drags in progress so nothing moves during wrong-answer
            // feedback; OnReset lifts the block.
            _gameBlockEvent.RaiseEvent(true);
            _dragAndDropService.CancelActiveDrags();
            return UniTask.CompletedTask;
        }

        public override UniTask OnReset()
        {
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            // Event names not listed here do nothing.
            switch (eventName)
            {
                case "CorrectAnswerFeedback":
                    await PlayWordAndMeaning();
                    break;
                case "WrongAnswerFeedbackOne":
                case "WrongAnswerFeedbackTwo":
                    // The placed choices go back and the prompt is heard again before the retry.
                    await PlayFeedbackOfPlacedChoices();
                    // The return comes after the feedback, because PlayFeedbackOfPlacedChoices
                    // reads the placed tiles' text.
                    _dragAndDropService.ReturnPlacedDragItemsToOrigin();
                    await PlayPrompt();
                    break;
                case "WrongAnswerFeedbackThree":
                    // Placed tiles go back first, so ShowCorrectAnswer can find the correct
                    // choices free of any drop zone.
                    _dragAndDropService.ReturnPlacedDragItemsToOrigin();
                    await ShowCorrectAnswer();
                    await PlayWordAndMeaning();
                    break;
            }
        }

        private async UniTask PlayWordAndMeaning()
        {
            // The word audio plays before the meaning audio, with empty keys skipped and no
            // cancellation token.
            foreach (var key in new[] { Data.CompletedWordAudio, Data.MeaningAudio }.Where(k => !string.IsNullOrEmpty(k)))
            {
                await _audioService.PlayAudioUntilDone(key, null, MixerGroupNames.VO);
            }
        }

        private async UniTask PlayFeedbackOfPlacedChoices()
        {
            foreach (var part in OpenParts().Where(part => part.zone.IsFull))
            {
                // With duplicate values, the first matching choice's feedback plays; a choice
                // without feedback is silent.
                var choice = Data.Choices.FirstOrDefault(c => c.Value == part.zone.TileAnchor.InstancedTile.Text);
                if (!string.IsNullOrEmpty(choice?.Feedback))
                    await _audioService.PlayAudioUntilDone(choice.Feedback, null, MixerGroupNames.VO);
            }
        }

        public override async UniTask ShowCorrectAnswer()
        {
            // A frame lets the returned tiles settle before the correct ones move in.
            await UniTask.WaitForEndOfFrame();
            foreach (var part in OpenParts())
            {
                // Takes the first visible anchor whose text matches and whose drag item sits in no
                // zone; if none matches, the part stays empty.
                var anchor = _availableTileAnchors.FirstOrDefault(a => a.gameObject.activeInHierarchy
                    && a.InstancedTile.Text == part.answer && a.GetComponent<DefaultDragItem>().CurrentDropZone == null);
                if (anchor != null)
                    part.zone.MoveToDropzone(anchor.GetComponent<DefaultDragItem>());
            }
        }

        void OnGameBlockEventTriggered(bool isBlocking)
        {
            // Blocking disables dragging, and unblocking enables it again.
            _dragAndDropService.Interactable = !isBlocking;
        }

        protected override UniTask OnDeinit()
        {
            // Undoes each registration made in OnInit.
            _dragAndDropService.UnregisterInputChangedCallback(OnViewInputChange);
            _dragAndDropService.UnregisterAllDragComponents();
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(LayerName);
            return UniTask.CompletedTask;
        }
    }
}
