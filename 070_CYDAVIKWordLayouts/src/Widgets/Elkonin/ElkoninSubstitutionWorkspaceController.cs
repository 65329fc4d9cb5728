/*
 * Runs an Elkonin sound-substitution workspace. OnInit registers a raycast drag-and-drop schema
 * and builds blurts in the CA anchor and the answer-option anchors. It then loads the target-word
 * image, one highlight per drop zone and the read audio, and subscribes to the game-block event.
 * Drag, pointer and add/remove callbacks recolor each zone's DropZoneHighlight; the highlights
 * match StagingAreaView.DropZones by index. Input is valid when the staging area is full, and
 * correct when its phoneme word equals Data.TargetPhoneme. TriggerEvent plays correct or
 * wrong-answer feedback, the block event switches interaction on and off, and OnDeinit undoes the
 * registrations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Enums;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.EventsFramework;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.Data;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropSchemas.Implementations.DragAndDropRaycastSchema;
using CYDAVIK.Mastery.DragAndDrop.Code.DragAndDropService;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem.DragItemImplementations;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.API.Services;
using CYDAVIK.TemplatesGameLogic.API.Widgets;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.ThemeService;
using CYDAVIK.WordLayouts.BlurtComponents;
using CYDAVIK.WordLayouts.Widgets.Elkonin.BlurtComponents;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Elkonin
{
    public class ElkoninSubstitutionWorkspaceController : WorkspaceController<ElkoninWorkspaceData>
    {
        /// <summary>
        /// Anchors filled by index, first from Data.PreplacedBlurts and then from
        /// Data.AnswerOptionBlurts. Entries past the end of this list are ignored.
        /// </summary>
        [SerializeField] protected List<ElkoninBlurtAnchor> AnswerOptions;
        /// <summary>
        /// Optional anchor. When it and Data.CorrectAnswerBlurt are both set, it gets that blurt
        /// and IsCorrectSubstitution is set to true. Its drag begin and end also drive the zone
        /// highlights.
        /// </summary>
        [SerializeField] protected ElkoninBlurtAnchor CABlurtAnchor;
        [SerializeField] private HorizontalLayoutGroup AnswerOptionsLayout;
        [SerializeField] protected ElkoninStagingAreaView StagingAreaView;
        /// <summary>
        /// Hidden during SetupTargetWordImage. Whether it is assigned decides IsTabletTopRequired.
        /// </summary>
        [SerializeField] protected Image _billboardImage;
        private IBaseTemplateObjectsProvider _baseTemplateObjectsProvider;

        private IDragAndDropService _dragAndDropService;
        private GameBlockEvent _gameBlockEvent;

        protected ITemplatesAudioService _templatesAudioService;
        private ITemplateCameraUtilitiesProvider _cameraUtilities;
        private ThemeService.ThemeService _themeService;
        private AddressableLoader _addressableLoader;

        private SoundConfig _draggableObjectTouchedSound = null;

        private AddressableLoader _contentLoaderService;

        protected bool _inputValid;

        /// <summary>
        /// Loaded at the end of OnInit and passed to StagingAreaView.ElongatedAndNormalRead, so
        /// reads played before init finishes have no clip.
        /// </summary>
        private AudioClip _normalReadAudio;

        private AudioClip _elongatedReadAudio;

        private Material _targetWordImageMaterial;
        private Material _targetWordHighlightMaterial;
        /// <summary>
        /// Alpha for the tablet highlight when it is on. Nothing here assigns _defaultAlpha, so
        /// switching the highlight off sets alpha to 0.
        /// </summary>
        private float _highlightAlpha = 0.76f;
        private float _defaultAlpha;

        private const string ElkoninCAFVOName = "Elkonin_CAF_Global";

        /// <summary>
        /// Cached shader property id for _BaseMap, used by every texture-offset read and write in
        /// DropZoneHighlight.
        /// </summary>
        private static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

        private const string ToyTabletMaterialAddressableKey = "Tablet_Screen";
        private const string ToyTabletHighlightMaterialAddressableKey = "Tablet_Highlight";

        /// <summary>
        /// Indexed by drop-zone index in SetupDropZoneHighlight. With four keys, the staging area
        /// may hold at most four zones, or the lookup throws IndexOutOfRangeException.
        /// </summary>
        private static readonly string[] ToyDropZoneHighlightMaterialAddressableKeys = new[]
        {
            "Dropzone01_Elkonin",
            "Dropzone02_Elkonin",
            "Dropzone03_Elkonin",
            "Dropzone04_Elkonin"
        };

        /// <summary>
        /// Parallel to the pad keys: index i gives the funnel material of zone i.
        /// </summary>
        private static readonly string[] ToyDropZoneFunnelHighlightMaterialAddressableKeys = new[]
        {
            "DropzoneFunnel01_Elkonin",
            "DropzoneFunnel02_Elkonin",
            "DropzoneFunnel03_Elkonin",
            "DropzoneFunnel04_Elkonin"
        };

        /// <summary>
        /// Layer that gets a 2D physics raycaster in OnInit. OnDeinit removes every raycaster from
        /// this same layer.
        /// </summary>
        private const string LayerName = "Activity2DOrthographic";

        /// <summary>
        /// Size multiplier handed to every CreateBlurt3D call.
        /// </summary>
        private static readonly float BlurtSizeMultiplier = 5000f;

        /// <summary>
        /// True between drag begin and drag end. Pointer enter and exit recolor zones only while it
        /// is set.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Four shapes for the CA blurt; GetCABlurtType picks one at random.
        /// </summary>
        private static readonly IReadOnlyList<BlurtType3d> ValidCABlurtTypes = new List<BlurtType3d>
        {
            BlurtType3d.EllipseArrowTailRight,
            BlurtType3d.EllipseTailRight,
            BlurtType3d.EllipseTailLeft,
            BlurtType3d.EllipseArrowTailDown
        };

        /// <summary>
        /// Refers to the same list instance as ValidCABlurtTypes, so both pickers draw from the
        /// same four shapes.
        /// </summary>
        protected static readonly IReadOnlyList<BlurtType3d> EarBlurtTypes = ValidCABlurtTypes;

        /// <summary>
        /// One list reused for every elongated read. GenerateTimeStamps clears and refills it
        /// before each use.
        /// </summary>
        private readonly List<float> _elongatedTimeStamps = new();

        /// <summary>
        /// Holds one entry per drop zone, in the same order as StagingAreaView.DropZones. Every
        /// callback looks up its zone's highlight by that shared index.
        /// </summary>
        private readonly List<DropZoneHighlight> _dropZoneHighlights = new();

        /// <summary>
        /// Shows a zone's state by shifting the _BaseMap texture offset on two materials, the pad
        /// and the funnel. The y offset picks the color (0 blue, 0.5 pink); the x offset picks the
        /// ring (0.5 on, 0 off).
        /// </summary>
        private sealed class DropZoneHighlight
        {
            private readonly Material _dropZoneMaterial;
            private readonly Material _dropZoneFunnelMaterial;

            private DropZoneHighlight()
            {
            }

            public DropZoneHighlight(Material dropZoneMaterial, Material dropZoneFunnelMaterial)
            {
                _dropZoneMaterial = dropZoneMaterial;
                _dropZoneFunnelMaterial = dropZoneFunnelMaterial;
            }

            public void SetColorPink()
            {
                SetYOffset(0.5f);
            }

            public void SetColorBlue()
            {
                SetYOffset(0);
            }

            public void ToggleRing(bool active)
            {
                SetXOffset(active ? 0.5f : 0);
            }

            /// <summary>
            /// Reads the current offset and changes only x, so the color chosen through y survives
            /// a ring toggle. SetYOffset does the same for y.
            /// </summary>
            private void SetXOffset(float x)
            {
                var dropZoneOffset = _dropZoneMaterial.GetTextureOffset(BaseMap);
                var dropZoneFunnelOffset = _dropZoneFunnelMaterial.GetTextureOffset(BaseMap);
                dropZoneOffset.x = x;
                dropZoneFunnelOffset.x = x;

                _dropZoneMaterial.SetTextureOffset(BaseMap, dropZoneOffset);
                _dropZoneFunnelMaterial.SetTextureOffset(BaseMap, dropZoneFunnelOffset);
            }

            private void SetYOffset(float y)
            {
                var dropZoneOffset = _dropZoneMaterial.GetTextureOffset(BaseMap);
                var dropZoneFunnelOffset = _dropZoneFunnelMaterial.GetTextureOffset(BaseMap);
                dropZoneOffset.y = y;
                dropZoneFunnelOffset.y = y;

                _dropZoneMaterial.SetTextureOffset(BaseMap, dropZoneOffset);
                _dropZoneFunnelMaterial.SetTextureOffset(BaseMap, dropZoneFunnelOffset);
            }
        }

        /// <summary>
        /// Called by Zenject before OnInit; it only stores the services into fields.
        /// </summary>
        [Inject]
        public void InjectDependencies(GameBlockEvent gameBlockEvent, IDragAndDropService dragAndDropService,
            IBaseTemplateObjectsProvider baseTemplateObjectsProvider,
            AddressableLoader contentLoaderService, ITemplatesAudioService audioService, IBlurtFactory blurtFactory,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider, ThemeService.ThemeService themeService, AddressableLoader addressableLoader)
        {
            _gameBlockEvent = gameBlockEvent;
            _dragAndDropService = dragAndDropService;
            _baseTemplateObjectsProvider = baseTemplateObjectsProvider;
            _contentLoaderService = contentLoaderService;
            _templatesAudioService = audioService;
            _cameraUtilities = cameraUtilitiesProvider;
            _themeService = themeService;
            _addressableLoader = addressableLoader;
        }

        private void PlayPickupDropSound()
        {
        }

        /// <summary>
        /// True whenever a billboard image is assigned, whether or not a target-word texture was
        /// loaded.
        /// </summary>
        public bool IsTabletTopRequired => _billboardImage != null;

        protected override async UniTask OnInit()
        {
            // Drop zones on this layer can only receive pointer events after this 2D raycaster is
            // added.
            _cameraUtilities.AddPhysicsRaycasterToCameraByLayer(LayerName, PhysicsRaycasterType.Raycaster2D);
            Transform parent = _cameraUtilities.GetRootParentTransformForCameraLayer("Drag2DOrthographic");

            // The schema is registered under the root of the Drag2DOrthographic camera layer.
            var data = PlaceTheAnswerHelper.CreateDragDropSchemaConfigurationObject();
            _dragAndDropService.RegisterDragAndDropSchema<DragAndDropRaycastSchema>(parent, data);
            _dragAndDropService.RegisterInputChangedCallback(OnDropZoneViewInputChange);
            _dragAndDropService.RegisterDragItemReturnedToOrigin(OnDropZoneItemReturnedToOrigin);
            // Dragging stays off until the game-block event fires with false, for example from
            // OnReset.
            _dragAndDropService.Interactable = false;
            StagingAreaView.Init();

            // Blurts are built, and the staging area populated, before the highlights are created.
            // The initial highlight colors therefore reflect which zones start full.
            await SetupBlurts();
            await SetupTargetWordImage();
            await SetupDropZoneHighlight();

            // Registered after setup so the handler's loop over AnswerOptions sees the configured
            // anchors.
            _gameBlockEvent.Register(OnGameBlockEventTriggered);

            _normalReadAudio = await _addressableLoader.LoadAssetAsync<AudioClip>(Data.NormalReadVOAddressableKey);
            _elongatedReadAudio = await _addressableLoader.LoadAssetAsync<AudioClip>(Data.ElongatedTargetVOAddressableKey);
        }

        /// <summary>
        /// Rebuilds _elongatedTimeStamps on every call. Without an override it adds one 0 per
        /// full drop zone, e.g. 3 full zones give [0, 0, 0]; with an override, the data strings are
        /// parsed in order.
        /// </summary>
        private void GenerateTimeStamps()
        {
            _elongatedTimeStamps.Clear();
            if (!Data.OverrideTimeStamps)
            {
                for (int i = 0, c = StagingAreaView.DropZones.Count; i < c; i++)
                {
                    if (StagingAreaView.DropZones[i].IsFull)
                    {
                        _elongatedTimeStamps.Add(0f);
                    }
                }
            }
            else
            {
                // An entry that fails to parse becomes 0; for example ["0.4", "x"] gives [0.4, 0].
                _elongatedTimeStamps.AddRange(ListStringToFloat(Data.ElongatedReadTimeStamps));
            }
        }

        private void OnDropZoneItemReturnedToOrigin(IDragItem dragItem)
        {
        }

        /// <summary>
        /// While dragging, an empty zone under the pointer turns blue and a full zone keeps its
        /// color. The zone must be an ElkoninDropZone in StagingAreaView.DropZones, since its index
        /// selects the highlight.
        /// </summary>
        private void OnDropZonePointerEnter(IDropZone dropZone, PointerEventData pointerEventData)
        {
            if (_isDragging)
            {
                var dropZoneIndex = StagingAreaView.DropZones.IndexOf((ElkoninDropZone)dropZone);
                var dropZoneHighlight = _dropZoneHighlights[dropZoneIndex];
                if (!dropZone.IsFull)
                {
                    dropZoneHighlight.SetColorBlue();
                }
            }
        }

        /// <summary>
        /// Reverses pointer enter: an empty zone returns to pink when the pointer leaves during a
        /// drag.
        /// </summary>
        private void OnDropZonePointerExit(IDropZone dropZone, PointerEventData pointerEventData)
        {
            if (_isDragging)
            {
                var dropZoneIndex = StagingAreaView.DropZones.IndexOf((ElkoninDropZone)dropZone);
                var dropZoneHighlight = _dropZoneHighlights[dropZoneIndex];
                if (!dropZone.IsFull)
                {
                    dropZoneHighlight.SetColorPink();
                }
            }
        }

        /// <summary>
        /// Switches off the rings on every zone and turns all empty zones pink. Full zones keep the
        /// blue set when they received an item.
        /// </summary>
        private void OnDropZoneEndDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _isDragging = false;
            foreach (var dropZoneHighlight in _dropZoneHighlights)
            {
                dropZoneHighlight.ToggleRing(false);
            }

            for (int i = 0; i < StagingAreaView.DropZones.Count; i++)
            {
                var dropZone = StagingAreaView.DropZones[i];
                var dropZoneHighlight = _dropZoneHighlights[i];
                if (!dropZone.IsFull)
                {
                    dropZoneHighlight.SetColorPink();
                }
            }
        }

        /// <summary>
        /// Shows the ring on every zone while an item is dragged, full or not.
        /// </summary>
        private void OnDropZoneBeginDrag(IDragItem dragItem, PointerEventData pointerEventData)
        {
            _isDragging = true;
            foreach (var dropZoneHighlight in _dropZoneHighlights)
            {
                dropZoneHighlight.ToggleRing(true);
            }
        }

        /// <summary>
        /// The zone that lost the item turns pink with its ring off. Nothing happens if the item
        /// maps to no zone.
        /// </summary>
        private void OnDropZoneRemoveItem(IDragItem dragItem)
        {
            if (StagingAreaView.TryGetDropZoneIndex(dragItem, out var dropZoneIndex))
            {
                var dropZoneHighlight = _dropZoneHighlights[dropZoneIndex];

                dropZoneHighlight.SetColorPink();
                dropZoneHighlight.ToggleRing(false);
            }
        }

        /// <summary>
        /// The zone that received the item turns blue with its ring off.
        /// </summary>
        private void OnDropZoneAddItem(IDragItem dragItem)
        {
            if (StagingAreaView.TryGetDropZoneIndex(dragItem, out var dropZoneIndex))
            {
                var dropZoneHighlight = _dropZoneHighlights[dropZoneIndex];

                dropZoneHighlight.SetColorBlue();
                dropZoneHighlight.ToggleRing(false);
            }
        }

        /// <summary>
        /// Loads the pad and funnel material for each zone one after another, then registers that
        /// zone's pointer and add/remove callbacks.
        /// </summary>
        private async UniTask SetupDropZoneHighlight()
        {
            //Load Ring And Pad highlights
            for (var i = 0; i < StagingAreaView.DropZones.Count; i++)
            {
                var toyDropZoneHighlightMaterialAddressableKey = ToyDropZoneHighlightMaterialAddressableKeys[i];
                var dropZoneFunnelMaterialAddressableKey = ToyDropZoneFunnelHighlightMaterialAddressableKeys[i];
                var dropZoneMaterial =
                    await _themeService.LoadAssetAsync<Material>(toyDropZoneHighlightMaterialAddressableKey);
                var dropZoneFunnelMaterial =
                    await _themeService.LoadAssetAsync<Material>(dropZoneFunnelMaterialAddressableKey);

                var dropZoneHighlight = new DropZoneHighlight(dropZoneMaterial, dropZoneFunnelMaterial);
                _dropZoneHighlights.Add(dropZoneHighlight);
                // Each highlight starts with its ring hidden.
                dropZoneHighlight.ToggleRing(false);

                // interaction listeners
                StagingAreaView.DropZones[i].RegisterOnPointerEnterCallback(OnDropZonePointerEnter);
                StagingAreaView.DropZones[i].RegisterOnPointerExitCallback(OnDropZonePointerExit);
                StagingAreaView.DropZones[i].RegisterOnAdd(OnDropZoneAddItem);
                StagingAreaView.DropZones[i].RegisterOnRemove(OnDropZoneRemoveItem);
            }

            // Second pass sets the starting colors: full zones blue, empty zones pink.
            for (int i = 0; i < StagingAreaView.DropZones.Count; i++)
            {
                var dropZone = StagingAreaView.DropZones[i];
                dropZone.GetDragItems();
                var dropZoneHighlight = _dropZoneHighlights[i];
                if (dropZone.IsFull)
                {
                    dropZoneHighlight.SetColorBlue();
                }
                else
                {
                    dropZoneHighlight.SetColorPink();
                }
            }

            if (CABlurtAnchor != null)
            {
                // Register OnDrag callbacks
                CABlurtAnchor.GetDragComponent().RegisterOnDragBeginCallback(OnDropZoneBeginDrag);
                CABlurtAnchor.GetDragComponent().RegisterOnDragEndCallback(OnDropZoneEndDrag);
            }


            // Null anchors are skipped, and the drag component may be null, so answer options
            // without one just don't affect highlights.
            foreach (var elkoninBlurtAnchor in AnswerOptions)
            {
                if (elkoninBlurtAnchor != null)
                {
                    elkoninBlurtAnchor.GetDragComponent()?.RegisterOnDragBeginCallback(OnDropZoneBeginDrag);
                    elkoninBlurtAnchor.GetDragComponent()?.RegisterOnDragEndCallback(OnDropZoneEndDrag);
                }
            }
        }


        /// <summary>
        /// Order is CA, preplaced answer options, staging-area population, then the remaining
        /// answer options. Both answer-option loops start again at index 0, so anchor i gets
        /// AnswerOptionBlurts[i] after PopulateStagingArea has already used it.
        /// </summary>
        protected virtual async UniTask SetupBlurts()
        {
            // create CA
            if (Data.CorrectAnswerBlurt != null && CABlurtAnchor != null)
            {
                await CreateElkoninBlurt(CABlurtAnchor, Data.CorrectAnswerBlurt, GetCABlurtType());
                CABlurtAnchor.IsCorrectSubstitution = true;
            }

            // create preplaced AO

            if (Data.PreplacedBlurts != null && AnswerOptions != null)
            {
                for (int i = 0; i < Data.PreplacedBlurts.Count; i++)
                {
                    if (i >= AnswerOptions.Count)
                    {
                        break;
                    }

                    // Shows the anchor's parent object before the blurt is built into it.
                    AnswerOptions[i].transform.parent.gameObject.SetActive(true);
                    await CreateElkoninBlurt(AnswerOptions[i], Data.PreplacedBlurts[i], GetBlurtType());
                }
            }

            // Passes every answer-option anchor and Data.TargetPhoneme to the staging area.
            StagingAreaView.PopulateStagingArea(AnswerOptions, Data.TargetPhoneme);

            // create remaining AO
            if (Data.AnswerOptionBlurts != null && AnswerOptions != null)
            {
                for (int i = 0; i < Data.AnswerOptionBlurts.Count; i++)
                {
                    if (i >= AnswerOptions.Count)
                    {
                        break;
                    }

                    AnswerOptions[i].transform.parent.gameObject.SetActive(true);
                    await CreateElkoninBlurt(AnswerOptions[i], Data.AnswerOptionBlurts[i], GetBlurtType());
                }
            }

            if (AnswerOptionsLayout != null)
            {
                // Forces the horizontal layout to reposition the newly activated anchors in this
                // frame rather than the next.
                LayoutRebuilder.ForceRebuildLayoutImmediate(AnswerOptionsLayout.transform as RectTransform);
            }
        }


        /// <summary>
        /// Builds the blurt, then, unless draggable is false, registers the anchor as a
        /// DefaultDragItem with a 3D collider. Every call here keeps draggable true.
        /// </summary>
        private async UniTask CreateElkoninBlurt(ElkoninBlurtAnchor anchor, BlurtTextData data,
            BlurtType3d type = BlurtType3d.ImageRightTailLeft, bool draggable = true,
            bool playAudioOnClick = true)
        {
            await anchor.CreateBlurt3D(data, type, playAudioOnClick, BlurtSizeMultiplier);
            if (draggable)
            {
                DragItemData dragItemData = new DragItemData();
                dragItemData.DragDropColliderType = DragDropColliderType.Collider_3D;
                _dragAndDropService.RegisterDragItem<DefaultDragItem>(anchor.gameObject, null, dragItemData);
            }
        }

        /// <summary>
        /// The target-word texture is loaded into the tablet material only when its key is
        /// non-blank. The highlight material loads even without a billboard image, and starts
        /// switched off.
        /// </summary>
        private async UniTask SetupTargetWordImage()
        {
            if (_billboardImage != null)
            {
                _billboardImage.gameObject.SetActive(false);

                if (!string.IsNullOrWhiteSpace(Data.TargetWordImageAddressableKey))
                {
                    var loadedPromptTexture =
                        await _addressableLoader.LoadAssetAsync<Texture2D>(Data.TargetWordImageAddressableKey);
                    _targetWordImageMaterial =
                        await _themeService.LoadAssetAsync<Material>(ToyTabletMaterialAddressableKey);
                    _targetWordImageMaterial.mainTexture = loadedPromptTexture;
                }

                _billboardImage.preserveAspect = true;
            }

            _targetWordHighlightMaterial =
                await _themeService.LoadAssetAsync<Material>(ToyTabletHighlightMaterialAddressableKey);
            SetHighlightTargetWordImage(false);
        }

        protected void SetHighlightTargetWordImage(bool active)
        {
            // Keeps the material's RGB and replaces only alpha: active gives 0.76, inactive gives
            // _defaultAlpha.
            var alpha = active ? _highlightAlpha : _defaultAlpha;
            _targetWordHighlightMaterial.color = new Color(_targetWordHighlightMaterial.color.r,
                _targetWordHighlightMaterial.color.g, _targetWordHighlightMaterial.color.b, alpha);
        }

        /// <summary>
        /// With no elongated initial VO key this does nothing. Otherwise the segmented read
        /// finishes before the VO plays on the SFX group.
        /// </summary>
        public async UniTask PlayInitialVO()
        {
            if (!string.IsNullOrWhiteSpace(Data.ElongatedInitialVOAddressableKey))
            {
                await StagingAreaView.SegmentedRead();
                await _templatesAudioService.PlayAudioUntilDone(Data.ElongatedInitialVOAddressableKey,
                    group: MixerGroupNames.SFX);
            }
        }

        private void OnDropZoneViewInputChange(IDragItem dragItem, IDropZone dropZone)
        {
            // Passes null to the base class notification on every drop or pickup reported by the
            // drag service.
            InvokeOnInputChange(null);
            PlayPickupDropSound();
        }

        public override bool IsInputValid()
        {
            // An answer counts as submitted only when every slot is filled, whatever its content.
            return StagingAreaView.CheckIfFull();
        }

        public override bool IsCorrect()
        {
            return StagingAreaView.GetPhonemeWord() == Data.TargetPhoneme;
        }

        public override UniTask OnHighlightWrongAnswer()
        {
            // Raises the block event with true, which OnGameBlockEventTriggered turns into
            // disabling dragging and all anchors.
            _gameBlockEvent.RaiseEvent(true);
            return UniTask.CompletedTask;
        }

        public override UniTask OnReset()
        {
            // Raising false here is what re-enables interaction after a wrong answer or at start.
            _gameBlockEvent.RaiseEvent(false);
            return UniTask.CompletedTask;
        }

        protected override UniTask OnDeinit()
        {
            // Undoes OnInit: drag components, the block listener and the layer's raycasters.
            _dragAndDropService.UnregisterAllDragComponents();
            _gameBlockEvent.DeRegister(OnGameBlockEventTriggered);
            _cameraUtilities.RemoveAllPhysicsRaycastersFromCameraByLayer(LayerName);
            return UniTask.CompletedTask;
        }

        private void OnGameBlockEventTriggered(bool isBlocking)
        {
            // Applies one flag to the drag service, every answer-option anchor and the CA anchor.
            _dragAndDropService.Interactable = !isBlocking;
            foreach (var answeroption in AnswerOptions)
            {
                answeroption.Interactable = !isBlocking;
            }

            if (CABlurtAnchor != null)
            {
                CABlurtAnchor.Interactable = !isBlocking;
            }
        }


        private List<float> ListStringToFloat(List<string> stringList)
        {
            // Parses with the current culture, so the number format depends on the device locale.
            return stringList.Select(x => float.TryParse(x, out var value) ? value : 0f).ToList();
        }

        public override async UniTask TriggerEvent(string eventName)
        {
            try
            {
                Debug.Log("<color=cyan>" + eventName + "</color>");
                // Runs before the switch, so the staging area is left-justified even for an
                // unknown event name.
                await StagingAreaView.LeftJustify();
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
                    default:
                        // This throw and any error from a feedback sequence are caught below and
                        // logged, so callers never see the exception.
                        throw new Exception("Unhandled event name \"" + eventName + "\"");
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// The building blocks to create the correct answer read, (normal read)-(elongated read)-(normal read)
        /// </summary>
        protected async UniTask ElongatedAndNormalRead()
        {
            // Timestamps are rebuilt on each read because which zones are full can change between
            // reads.
            GenerateTimeStamps();
            await StagingAreaView.ElongatedAndNormalRead(_elongatedReadAudio, _elongatedTimeStamps, _normalReadAudio,
                PhonemeType.Other);
        }

        private async UniTask CorrectAnswerFeedback()
        {
            // The reads finish before the correct-submit sound starts.
            await CorrectAnswerNoSubmissionFeedback();
            await _templatesAudioService.PlayAudioUntilDone("SFXCorrectSubmit",
                group: MixerGroupNames.SFX);
        }

        /// <summary>
        /// correct feedback variation that does not require you to press submit
        /// </summary>
        protected async UniTask CorrectAnswerNoSubmissionFeedback()
        {
            await StagingAreaView.SegmentedRead();
            await ElongatedAndNormalRead();
        }


        /// <summary>
        /// Adds a segmented read to the front of the wrong answer feedback that do not require you to press submit
        /// </summary>
        protected async UniTask WrongAnswerSegmentRead()
        {
            await StagingAreaView.SegmentedRead();
            // Not awaited, so the feedback that follows starts while the incorrect sound is still
            // playing.
            _templatesAudioService.PlayAudioUntilDone("SFXIncorrectSubmit",
                group: MixerGroupNames.SFX).AsUniTask().Forget();
        }

        /// <summary>
        /// First time getting it wrong
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackOne()
        {
            await WrongAnswerSegmentRead();

            await StagingAreaView.PlayWrongAnswerAnimation();

            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ThatDoesntSoundRightTryAgain",
                group: MixerGroupNames.VO);

            await StagingAreaView.ResetAllBlurtPositions();

            await PlayInitialVO();
        }

        /// <summary>
        /// Second time getting it wrong
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackTwo()
        {
            await WrongAnswerSegmentRead();

            await StagingAreaView.PlayWrongAnswerAnimation();

            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ThatDoesntSoundRight",
                group: MixerGroupNames.VO);
            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ListenToTheSoundsInTheWord",
                group: MixerGroupNames.VO);

            SetHighlightTargetWordImage(true);
            await _templatesAudioService.PlayAudioUntilDone(Data.ElongatedTargetVOAddressableKey,
                group: MixerGroupNames.VO);
            SetHighlightTargetWordImage(false);
        }

        /// <summary>
        /// Third time getting it wrong
        /// </summary>
        protected virtual async UniTask WrongAnswerFeedbackThree()
        {
            await WrongAnswerSegmentRead();
            await StagingAreaView.PlayWrongAnswerAnimation();

            await StagingAreaView.ResetAllBlurtPositions();

            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ToMakeTheWord",
                group: MixerGroupNames.VO);

            SetHighlightTargetWordImage(true);
            await _templatesAudioService.PlayAudioUntilDone(Data.ElongatedTargetVOAddressableKey,
                group: MixerGroupNames.VO);
            SetHighlightTargetWordImage(false);

            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ChangeThisSound",
                group: MixerGroupNames.VO);

            await _templatesAudioService.PlayAudioUntilDone(Data.HostPhonemeToRemoveVOAddressableKey,
                group: MixerGroupNames.SFX);
            await StagingAreaView.ReturnBlurtFromDropZoneToOrigin(StagingAreaView.CAPositionIndex);

            await _templatesAudioService.PlayAudioUntilDone("Elkonin_Test_WAFB_ToThisSound",
                group: MixerGroupNames.VO);

            await _templatesAudioService.PlayAudioUntilDone(Data.HostCorrectPhonemeVOAddressableKey,
                group: MixerGroupNames.SFX);
            await StagingAreaView.MoveBlurtToDropZone(CABlurtAnchor, StagingAreaView.CAPositionIndex);

            await CorrectAnswerNoSubmissionFeedback();
        }

        /// <summary>
        /// Shape used for every answer-option blurt; subclasses may override it.
        /// </summary>
        protected virtual BlurtType3d GetBlurtType()
        {
            return BlurtType3d.EllipseArrowTailLeft;
        }

        private BlurtType3d GetCABlurtType()
        {
            // Random.Range with int bounds excludes the maximum, so each of the four indices 0 to
            // 3 can be picked.
            return ValidCABlurtTypes[UnityEngine.Random.Range(0, ValidCABlurtTypes.Count)];
        }

        protected BlurtType3d GetEarBlurtType()
        {
            // Same draw as GetCABlurtType, over the same list.
            return EarBlurtTypes[UnityEngine.Random.Range(0, EarBlurtTypes.Count)];
        }
    }
}
