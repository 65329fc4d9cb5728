/*
 * Runs a drag-and-drop labelling activity. The prompt is split into letter teams, each team gets a
 * tile, and each team that needs one also gets a drop zone for a consonant or vowel token. OnInit
 * must run first: it adds a 2D raycaster, registers the raycast drag schema under the drag
 * camera's root and loads the letter-team JSON, and only then builds the drop zones, because
 * splitting needs that data. Hovering a source token spawns a pooled copy that is registered as a
 * drag item, and copies returned to origin go back to the view's pools. Answer checks are
 * delegated to the view. TriggerEvent maps feedback names to voice-over sequences that lock
 * correct placements and send the wrong ones back.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Defaults;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone.DropZoneImplementations;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic.API.Events;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.WordLayouts.Utilities;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{
    /// <summary>
    /// Generic over WordLabelerWorkspaceData, so Data.Prompt below is the JSON-deserialized item
    /// for this activity.
    /// </summary>
    public class WordLabelerWorkspaceController : WorkspaceController<WordLabelerWorkspaceData>
    {
        /// <summary>
        /// Owns the tile anchors, drop zones and token pools; every board query and pool operation
        /// goes through it.
        /// </summary>
        [SerializeField] private WordLabelerWorkspaceView _containerView;
        /// <summary>
        /// Its RectTransform is marked for rebuild once all tiles are created, so the row is laid
        /// out with every tile present.
        /// </summary>
        [SerializeField] private HorizontalLayoutGroup _tileLayoutGroup;

        private IDragAndDropService _dragAndDropService;
        private ManipulativeRegistrationService _manipulativeRegistrationService;
        private GameBlockEvent _gameBlockEvent;
        private ITemplatesAudioService _audioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private AddressableLoader _contentLoaderService;
        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;
        /// <summary>
        /// Each manipulative registered on hover is kept here so that OnDeinit can remove its click
        /// listener.
        /// </summary>
        private List<IManipulativeObject> _manipulativeObjects = new List<IManipulativeObject>();

        private const string CorrectAnswerSfxName = "SFXCorrectSubmit";
        private const string WrongAnswerSfxName = "SFXIncorrectSubmit";
        private const string LabelerCAFVOName = "CVLabeller_CAF";
        private const string LabelerWAF1Global1VOName = "CVLabeler_WAF1_Global_1";
        private const string LabelerWAF1Global2VOName = "CVLabeler_WAF1_Global_2";
        private const string LabelerWAF2Global1VOName = "CVLabeler_WAF2_Global_1";
        private const string LabelerWAF2Global2VOName = "CVLabeler_WAF2_Global_2";
        private const string LabelerWAF3Global1VOName = "CVLabeler_WAF3_Global_1";
        /// <summary>
        /// Addressable key of the text asset whose JSON supplies the vowel and consonant teams used
        /// by LetterTeamSplitter.
        /// </summary>
        private const string LetterTeamsAddressableKey = "ConsonantVowelTeams";

        /// <summary>
        /// Null until OnInit parses it, so SetupDropZones must run after the load.
        /// </summary>
        private LetterTeamsData _letterTeamsData;
        /// <summary>
        /// Size passed to every CreateTile call.
        /// </summary>
        private float DefaultTileSize = 50;
        /// <summary>
        /// Used only on the non-waiting path of LoadAndPlayAudio: it holds the playing sound so the
        /// next call can stop it, and OnSoundComplete clears it when that sound completes or is
        /// stopped.
        /// </summary>
        private SoundPlayInstance _currentSound;

        private const string ConsonantVOName = "consonant";
        private const string VowelVOName = "vowel";

        /// <summary>
        /// Zenject calls this before OnInit; the services are stored here and used later without
        /// null checks.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService,
            IBaseTemplateObjectsProvider baseTemplateObjectsProvider, AddressableLoader contentLoaderService, ITemplatesAudioService audioService, ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, ManipulativeRegistrationService manipulativeRegistrationService)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _contentLoaderService = contentLoaderService;
            _audioService = audioService;
            _cameraUtilities = cameraUtilitiesProvider;
        }

        private void PlayPickupDropSound()
        {
            // Played on every input change reported by the drag service, with IgnoreMultiple
            // passed as the handling for overlapping plays.
            _audioService.PlayAudio("SFXManipulativePickup", null, MixerGroupNames.SFX, MultiPlayHandlingType.IgnoreMultiple);
        }

        protected override async UniTask OnInit()
        {
            // A 2D physics raycaster on the activity layer lets pointer events reach the 2D
            // colliders of tokens and drop zones; OnDeinit removes it again.
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer(DefaultTemplateCameraHandlerLayerNames.Activity2DOrthographic, PhysicsRaycasterType.Raycaster2D);
            // Dragged items are parented under this root of the drag camera layer by the schema
            // registered below.
            Transform rootParent = _cameraUtilities.GetRootParentTransformForCameraLayer(DefaultTemplateCameraHandlerLayerNames.Drag2DOrthographic);

            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            // The schema has to be registered before any drag item or drop zone is registered with
            // the service.
            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(rootParent,
                PlaceTheAnswerHelper.CreateDragDropSchemaConfigurationObject());
            // Fires on any placement change; OnViewInputChange ignores which item and zone were
            // involved.
            _dragAndDropService.RegisterInputChangedCallback(OnViewInputChange);
            var letterTeamsTextAsset =
                await _contentLoaderService.LoadAssetAsync<TextAsset>(LetterTeamsAddressableKey);
            _letterTeamsData = JsonConvert.DeserializeObject<LetterTeamsData>(letterTeamsTextAsset.text);

            // Must come before SetupDropZones: Init hides every anchor and zone and creates the
            // pool lists that token requests draw from.
            _containerView.Init();
            // Awaited so every tile and drop zone exists before the source tokens start spawning
            // draggable copies.
            await SetupDropZones();
            SetupDragItems();
        }

        /// <summary>
        /// The two source tokens are never dragged themselves; entering one with the pointer spawns
        /// a draggable copy. Copies sent back to origin are recycled through OnReturnedToOrigin.
        /// </summary>
        private async void SetupDragItems()
        {
            _containerView.CToken.AddPointerEnterListener(a => OnPointerEnterCallback(_containerView.CToken));
            _containerView.VToken.AddPointerEnterListener(a => OnPointerEnterCallback(_containerView.VToken));
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnReturnedToOrigin);
        }

        /// <summary>
        /// Puts a returned copy back into the pool that matches its Type, where any non-consonant
        /// type goes to the vowel pool. It then detaches the drag callbacks and unregisters the
        /// item, so the next hover registers a fresh copy.
        /// </summary>
        private void OnReturnedToOrigin(IDragItem dragItem)
        {
            CVToken returnedToken = dragItem.Transform.GetComponent<CVToken>();

            if (returnedToken.Type == SyllableType.Consonant)
            {
                _containerView.ReturnCToken(returnedToken);
            }
            else
            {
                _containerView.ReturnVToken(returnedToken);
            }

            dragItem.UnregisterOnDragBeginCallback(OnDragBegin);
            dragItem.UnregisterOnDragEndCallback(OnDragEnd);
            _dragAndDropService.UnregisterDragItem(dragItem);
        }

        /// <summary>
        /// Marks the token as tapped, speaks "consonant" or "vowel" by its Type and lights every
        /// used drop zone; OnDragEnd undoes the tap and the highlight.
        /// </summary>
        private void OnDragBegin(IDragItem dragItem, PointerEventData pointerEventData)
        {
            var cvToken = dragItem.Transform.GetComponent<CVToken>();
            cvToken.SetTapped(true);
            if (cvToken.Type == SyllableType.Consonant)
            {
                _audioService.PlayAudio(ConsonantVOName);
            }
            else
            {
                _audioService.PlayAudio(VowelVOName);
            }
            
            _containerView.HighlightDropZones(true);
        }

        private void OnDragEnd(IDragItem dragItem, PointerEventData pointerEventData)
        {
            var cvToken = dragItem.Transform.GetComponent<CVToken>();
            cvToken.SetTapped(false);
            _containerView.HighlightDropZones(false);
        }

        /// <summary>
        /// A click on a spawned token only replays its consonant or vowel voice-over and does not
        /// move it.
        /// </summary>
        private void OnManipulativeObjectClick(GameObject objectClicked)
        {
            CVToken cvToken = objectClicked.transform.GetComponent<CVToken>();
            if (cvToken.Type == SyllableType.Consonant)
            {
                _audioService.PlayAudio(ConsonantVOName);
            }
            else
            {
                _audioService.PlayAudio(VowelVOName);
            }
        }

        /// <summary>
        /// Takes the next pooled copy of the hovered token's type and places it over the source,
        /// offset by Vector3.back (z minus one). It is then registered as a 2D-collider drag item
        /// with an empty id, given begin and end callbacks, and registered as a manipulative for
        /// clicks.
        /// </summary>
        private void OnPointerEnterCallback(CVToken cvToken)
        {
            var newToken = cvToken.Type == SyllableType.Consonant ? _containerView.GetCToken() : _containerView.GetVToken();
            newToken.transform.position = cvToken.transform.position + Vector3.back;
            DragItemData dragItemData = new DragItemData();
            dragItemData.DragDropColliderType = DragDropColliderType.Collider_2D;
            var newDragComponent = _dragAndDropService.RegisterDragItem<DefaultDragItem>(newToken.gameObject, "", dragItemData);
            newDragComponent.RegisterOnDragBeginCallback(OnDragBegin);
            newDragComponent.RegisterOnDragEndCallback(OnDragEnd);
            IManipulativeObject newManipulativeObject = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(newDragComponent.Transform.gameObject);
            newManipulativeObject.AddClickListener(OnManipulativeObjectClick);
            _manipulativeObjects.Add(newManipulativeObject);
        }

        /// <summary>
        /// Splits the prompt into letter teams and activates one anchor per team. Anchors, tiles
        /// and zones share the index i: UsedTileAnchors[i] gets splitPrompt[i] and DropZones[i].
        /// </summary>
        private async UniTask SetupDropZones()
        {
            // A comma means the prompt is already split: all whitespace is stripped first, so "sh,
            // i, p" reaches SplitWordOverride as "sh,i,p". Otherwise SplitWord uses the loaded
            // team lists.
            List<LetterTeam> splitPrompt =
                Data.Prompt.Contains(",") ? LetterTeamSplitter.SplitWordOverride(Regex.Replace(Data.Prompt, @"\s+", "")) :
                    LetterTeamSplitter.SplitWord(Data.Prompt, _letterTeamsData.VowelTeams, _letterTeamsData.ConsonantTeams);
            _containerView.SetTileContainersAvailable(splitPrompt.Count);

            for (var i = 0; i < _containerView.UsedTileAnchors.Count; i++)
            {
                LabelerTileAnchor tileAnchor = _containerView.UsedTileAnchors[i];

                // Tiles are created one after another, each with the neutral colour and
                // DefaultTileSize.
                await tileAnchor.CreateTile(splitPrompt[i], Reading.TilesService.Data.TileMaterialColor.Neutral,
                    false, DefaultTileSize);

                // Only teams flagged ShouldHaveDropZone get an active, registered zone; the other
                // zones stay inactive as Init left them.
                if (tileAnchor.LetterTeam.ShouldHaveDropZone)
                {
                    var dropZoneObject = _containerView.DropZones[i].gameObject;
                    dropZoneObject.SetActive(true);
                    tileAnchor.AddDropZone(_dragAndDropService.RegisterDropZone<DefaultDropZone>(
                        dropZoneObject, new DropZoneData()));
                }
            }

            // Marks the row for relayout after every tile exists.
            LayoutRebuilder.MarkLayoutForRebuild(_tileLayoutGroup.transform as RectTransform);
        }

        private void OnViewInputChange(IDragItem arg1, IDropZone arg2)
        {
            // Passes null to the host as the input-change argument, then plays the pickup/drop
            // sound.
            InvokeOnInputChange(null);
            PlayPickupDropSound();
        }

        public override bool IsInputValid()
        {
            return _containerView.IsInputValid();
        }

        public override bool IsCorrect()
        {
            return _containerView.IsCorrect();
        }

        public override async UniTask OnHighlightCorrectAnswer()
        {
            await _audioService.PlayAudio(CorrectAnswerSfxName, group: MixerGroupNames.VO);
            await _containerView.PlayTileAnimation(Reading.TilesService.Data.TilesAnimationType.AngWulp_Success);
        }

        /// <summary>
        /// Raises the block event first, so OnGameBlockEventTriggered disables dragging during the
        /// wrong-answer SFX and bounce; OnReset raises it with false to enable dragging again.
        /// </summary>
        public override async UniTask OnHighlightWrongAnswer()
        {
            _gameBlockEvent.RaiseEvent(true);
            await _audioService.PlayAudio(WrongAnswerSfxName, group: MixerGroupNames.VO);
            await _containerView.PlayTileAnimation(Reading.TilesService.Data.TilesAnimationType.AngWulp_Bounce);
        }
        
        /// <summary>
        /// Called right after LockCorrectAnswers, which has already unregistered correctly placed
        /// tokens and their zones. It wiggles the placed tokens, returns placed items to origin,
        /// waits one second and then cancels any drag still active.
        /// </summary>
        private async UniTask ReturnWrongAnswers()
        {
            await _containerView.WiggleDropZone();
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            await UniTask.Delay(TimeSpan.FromSeconds(1));
            _dragAndDropService.CancelActiveDrags();
        }

        /// <summary>
        /// Returns placed items, cancels drags and lifts the block raised by
        /// OnHighlightWrongAnswer.
        /// </summary>
        public override UniTask OnReset()
        {
            _dragAndDropService.ReturnPlacedDragItemsToOrigin();
            _dragAndDropService.CancelActiveDrags();
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Removes the click listeners, the raycasters added in OnInit, all drag components, the
        /// returned-to-origin callback and the block listener; the input-changed callback is
        /// removed in OnDestroy.
        /// </summary>
        protected override UniTask OnDeinit()
        {
            foreach (var manipulativeObject in _manipulativeObjects)
            {
                manipulativeObject.RemoveClickListener(OnManipulativeObjectClick);
            }
            
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(DefaultTemplateCameraHandlerLayerNames
                .Activity2DOrthographic);
            _dragAndDropService.UnregisterAllDragComponents();
            _dragAndDropService.UnregisterDragItemReturnedToOrigin(OnReturnedToOrigin);

            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            return UniTask.CompletedTask;
        }

        private void OnGameBlockEventTriggered(bool isBlocking)
        {
            // While blocked, the drag service is set non-interactable.
            _dragAndDropService.Interactable = !isBlocking;
        }

        public class WordLayoutsFailedToLoadAddressableAudioException : Exception
        {
            /// <summary>
            /// The format inserts the addressable key inside a rich-text colour tag.
            /// </summary>
            private const string _message = "Failed to load addressable audio clip - <color=lime>{0}</color>.";

            public WordLayoutsFailedToLoadAddressableAudioException(string addressableKey) : base(
                string.Format(_message, addressableKey))
            {
            }
        }


        /// <summary>
        /// With waitForAudioToFinish true it awaits PlayAudioUntilDone and leaves _currentSound
        /// untouched. Otherwise it stops any tracked sound, plays the new one and tracks it until
        /// it completes or is stopped; a null instance throws with the key.
        /// </summary>
        private async UniTask LoadAndPlayAudio(string addressableKey, MixerGroupNames audioChannel,
            bool waitForAudioToFinish)
        {
            if (waitForAudioToFinish)
            {
                await _audioService.PlayAudioUntilDone(addressableKey, new List<string>(), audioChannel);
            }
            else
            {
                if (_currentSound != null)
                {
                    _currentSound.Stop();
                }
                
                SoundPlayInstance soundPlayInstance = await _audioService.PlayAudio(addressableKey, new List<string>(), audioChannel);
                _currentSound = soundPlayInstance;

                if (_currentSound!=null)
                {
                    _currentSound.AddSoundCompleteListener(OnSoundComplete);
                    _currentSound.AddSoundStoppedListener(OnSoundComplete);
                }
                else
                {
                    throw new WordLayoutsFailedToLoadAddressableAudioException(addressableKey);
                }
            }
        }

        private void OnSoundComplete(SoundPlayInstance soundPlayInstance)
        {
            _currentSound = null;
        }

        /// <summary>
        /// Names that match no case are ignored and the returned task completes without doing
        /// anything.
        /// </summary>
        public override async UniTask TriggerEvent(string eventName)
        {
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
        }

        /// <summary>
        /// The voice line finishes before ShowCorrectAnswer starts.
        /// </summary>
        private async UniTask CorrectAnswerFeedback()
        {
            await LoadAndPlayAudio(LabelerCAFVOName, MixerGroupNames.VO, true);
            await ShowCorrectAnswer();
        }

        /// <summary>
        /// Each wrong-feedback sequence plays a first voice line, locks correctly placed tokens,
        /// returns the rest and then plays a second line.
        /// </summary>
        private async UniTask WrongAnswerFeedbackOne()
        {
            await LoadAndPlayAudio(LabelerWAF1Global1VOName, MixerGroupNames.VO, true);
            _containerView.LockCorrectAnswers();
            await ReturnWrongAnswers();
            await LoadAndPlayAudio(LabelerWAF1Global2VOName, MixerGroupNames.VO, true);
        }

        private async UniTask WrongAnswerFeedbackTwo()
        {
            await LoadAndPlayAudio(LabelerWAF2Global1VOName, MixerGroupNames.VO, true);
            _containerView.LockCorrectAnswers();
            await ReturnWrongAnswers();
            await LoadAndPlayAudio(LabelerWAF2Global2VOName, MixerGroupNames.VO, true);
        }

        /// <summary>
        /// The third sequence ends by having the view place the correct tokens into the remaining
        /// zones instead of playing a second line.
        /// </summary>
        private async UniTask WrongAnswerFeedbackThree()
        {
            await LoadAndPlayAudio(LabelerWAF3Global1VOName, MixerGroupNames.VO, true);
            _containerView.LockCorrectAnswers();
            await ReturnWrongAnswers();
            await _containerView.CorrectAnswerAnimation();
        }

        /// <summary>
        /// Also removes the input-changed callback, which OnDeinit leaves registered; the other two
        /// removals repeat ones OnDeinit makes.
        /// </summary>
        private void OnDestroy()
        {
            _dragAndDropService.UnregisterDragItemReturnedToOrigin(OnReturnedToOrigin);
            _dragAndDropService.UnregisterInputChangedCallback(OnViewInputChange);
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
        }
    }
}
