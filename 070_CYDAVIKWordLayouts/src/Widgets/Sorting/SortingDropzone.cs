/*
 * Implements a sorting drop target that holds draggables in anchor slots and shows either an image
 * or a 3D blurt as its label. Setup must run first. It adds SortingAnchor components to the anchor
 * children, builds the label visual, formats the label text and subscribes to the block and pause
 * events that Deinit later unsubscribes. The drag-and-drop overrides all go through the _anchors
 * list. Correctness compares each attached draggable's tags with the dropzone's TrimmedTags. The
 * feedback methods drive highlights, blurt animations and voice audio, and label audio can be
 * cancelled through one shared token source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CYDAVIK.ActivityFramework;
using CYDAVIK.AddressableLoadingFramework.Loaders;
using CYDAVIK.AudioService;
using CYDAVIK.CameraUtilities.API.Interfaces;
using CYDAVIK.Mastery.DragAndDrop.Code.DragItem;
using CYDAVIK.Mastery.DragAndDrop.Code.DropZone;
using CYDAVIK.MasteryUtilities.TransformExtensions;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Interfaces;
using CYDAVIK.Mastery.ManipulativeInputColliderEventSystem.Services;
using CYDAVIK.Reading.BlurtService;
using CYDAVIK.Reading.BlurtService.Blurt_3D;
using CYDAVIK.Reading.BlurtService.Shared;
using CYDAVIK.Reading.PhonemeService;
using CYDAVIK.TemplatesCommon.API.Events;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesRuntimeData.API.Services;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Zenject;

namespace CYDAVIK.WordLayouts.Widgets.Sorting
{
    public class SortingDropzone : DropZoneBase
    {
        /// <summary>
        /// Audio keys are read straight from the data set in Setup, so these properties throw if
        /// read before Setup has run.
        /// </summary>
        public string AudioAddressableKey => _data.AudioAddressablekey;

        public string WAFB2AudioAddressableKey => _data.WAFB2_Audio;

        public string WAFB3AudioAddressableKey => _data.WAFB3_Audio;

        /// <summary>
        /// With {0:00} the index is zero-padded to two digits, so index 1 gives
        /// "AttachPoints/AttachPoint01".
        /// </summary>
        protected const string _labelAttachPathFormat = "AttachPoints/AttachPoint{0:00}";
        protected const string _imagePath = "ScaleRoot/CircuitBreaker_Label_Image_Plane";
        protected const string _feedbackObject = "FeedbackObject";
        protected const string _feedbackImage = "FeedbackImage";
        protected const string _labelMoveAnimationKey = "MoveApart";

        /// <summary>
        /// The shader property ID is cached once, so LoadMaterialForImage sets the texture without
        /// a string lookup on every call.
        /// </summary>
        protected static readonly int BaseMap = Shader.PropertyToID("_BaseMap");

        protected readonly Vector3 _blurtScale = new Vector3(1.5f, 1.5f, 1.5f);
        /// <summary>
        /// Splits label text at each "-", "," or "&lt;br&gt;", so every piece becomes its own line
        /// of the label.
        /// </summary>
        protected readonly Regex _autoLineBreakerRule = new Regex("-|,|<br>");

        // Dependencies
        private AddressableLoader _addressableLoader;
        private ITemplatesAudioService _audioService;
        private IBlurtFactory _blurtFactory;
        private ITemplateCameraUtilitiesProvider _cameraUtilitiesProvider;
        private IRuntimeDataService _runtimeDataService;
        private ManipulativeRegistrationService _manipulativeRegistrationService;
        private GameBlockEvent _gameBlockEvent;
        private ActivityEvents _activityEvents;
        private CYDAVIK.ThemeService.ThemeService _themeService;

        /// <summary>
        /// Owns the cancellation of the label audio currently playing. PlayLabelSound replaces it
        /// on each call, and Deinit cancels and clears it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private Transform _visualParent;
        private SortingDropzoneData _data;
        private SortingDropzoneType _type;
        private TextMeshPro _label;
        private Transform _anchorParent;
        private Blurt3d _blurt;
        private MeshRenderer _img;
        private Material _highlightImgMat;
        private Material _imgMat;
        private GameObject _highlight;
        private GameObject _backPanel;
        private List<SortingAnchor> _anchors;
        /// <summary>
        /// The clickable registered for the image or the blurt. It stays null when neither is set
        /// up, and then GameBlockEventTriggered has nothing to toggle.
        /// </summary>
        private IManipulativeObject _manipulative;

        [Inject]
        public void InjectDependencies(
            AddressableLoader contentLoaderService,
            ITemplatesAudioService audioService,
            IBlurtFactory blurtFactory,
            ITemplateCameraUtilitiesProvider cameraUtilitiesProvider,
            IRuntimeDataService runtimeDataService,
            ManipulativeRegistrationService manipulativeRegistrationService,
            GameBlockEvent gameBlockEvent,
            CYDAVIK.ThemeService.ThemeService themeService,
            ActivityEvents activityEvents)
        {
            _addressableLoader = contentLoaderService;
            _audioService = audioService;
            _blurtFactory = blurtFactory;
            _cameraUtilitiesProvider = cameraUtilitiesProvider;
            _runtimeDataService = runtimeDataService;
            _manipulativeRegistrationService = manipulativeRegistrationService;
            _gameBlockEvent = gameBlockEvent;
            _activityEvents = activityEvents;
            _themeService = themeService;
        }

        /// <summary>
        /// Builds the dropzone and must be awaited before any other member is used. Anchors are
        /// created from the children of anchorParent, and the visual is chosen by type. The label
        /// text is then split, cleaned and rejoined. Highlight and back panel start hidden.
        /// labelLeadingDash puts a "-" before every label line.
        /// </summary>
        public async UniTask Setup(SortingDropzoneData data, SortingDropzoneType type, Transform visualParent, Transform anchorParent, GameObject highlight, GameObject backPanel, bool labelLeadingDash = false)
        {
            // SortingAnchor components are added here, before the GetComponentsInChildren lookup
            // below, so that lookup finds them.
            foreach (var child in anchorParent.GetChildren())
            {
                child.gameObject.AddComponent(typeof(SortingAnchor));
            }

            _visualParent = visualParent;
            _anchorParent = anchorParent;
            _highlight = highlight;
            _backPanel = backPanel;
            _data = data;
            _type = type;

            // The game-block and pause events share one handler, so either event switches the
            // manipulative's interactivity.
            _gameBlockEvent.Register(GameBlockEventTriggered);
            _activityEvents.PauseEvent.Register(GameBlockEventTriggered);

            _label = visualParent.GetComponentInChildren<TextMeshPro>();

            if (_anchorParent != null)
                _anchors = _anchorParent.GetComponentsInChildren<SortingAnchor>().ToList();

            switch (_type)
            {
                case SortingDropzoneType.Image:
                    var feedbackObject = await _addressableLoader.LoadAssetAsync<GameObject>(_feedbackObject);

                    visualParent.TryGetReference(out Transform feedbackParent, string.Format(_labelAttachPathFormat, 1));

                    // The loaded prefab is instantiated, placed under AttachPoint01 and given a
                    // zeroed local transform. The loaded asset is then released, because only the
                    // instance is used after this.
                    var feedbackInstance = UnityEngine.Object.Instantiate(feedbackObject);
                    feedbackInstance.transform.SetParent(feedbackParent);
                    feedbackInstance.transform.localPosition = Vector3.zero;
                    feedbackInstance.transform.localEulerAngles = Vector3.zero;
                    feedbackInstance.transform.localScale = Vector3.one;

                    feedbackInstance.transform.TryGetReference(out _img, _imagePath);
                    
                    Addressables.Release(feedbackObject);

                    // The image stays hidden while its material loads. A BoxCollider is added so
                    // the manipulative system can register clicks on it.
                    if (!string.IsNullOrEmpty(_data.ImageAddressableKey))
                    {
                        _img.gameObject.SetActive(false);
                        _imgMat = await LoadMaterialForImage(_data.ImageAddressableKey, _visualParent);
                        _img.material = _imgMat;
                        _img.gameObject.SetActive(true);
                        _img.gameObject.AddComponent<BoxCollider>();
                        (_manipulative = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(_img.gameObject)).AddClickListener(OnLabelClick);
                    }

                    // The highlight material is optional. LabelHighlight and PlayLabelSound swap
                    // to it only when it loaded.
                    if (!string.IsNullOrEmpty(_data.HighlightImageAddressableKey))
                        _highlightImgMat = await LoadMaterialForImage(_data.HighlightImageAddressableKey, _visualParent);
                    break;

                case SortingDropzoneType.Blurt:
                    // Without AttachPoint01 no blurt is created and nothing is registered, so
                    // _blurt and _manipulative stay null for this type.
                    if (!visualParent.TryGetReference(out Transform attachPoint, string.Format(_labelAttachPathFormat, 1)))
                        break;

                    // hide the sprite image if the dropzone is blurt type
                    if (_img != null)
                        _img.gameObject.SetActive(false);

                    var blurtData = new BlurtData3D(BlurtType3d.Standard)
                    {
                        PhonemeType = data.Phoneme.PhonemeType
                    };

                    // The blurt is centred on the attach point and scaled by _blurtScale. It is
                    // moved to the "Activity3DPerspective" camera layer before it is registered
                    // for click, enter and exit.
                    _blurt = await _blurtFactory.CreateBlurt3d(attachPoint, blurtData);

                    _blurt.transform.localPosition = Vector3.zero;
                    _blurt.transform.localScale = _blurtScale;

                    _cameraUtilitiesProvider.ConvertGameObjectToCameraLayer("Activity3DPerspective", _blurt.gameObject);
                    (_manipulative = _manipulativeRegistrationService.RegisterGameObjectAsManipulative(_blurt.gameObject)).AddClickListener(OnLabelClick);
                    _manipulative.AddPointerEnterListener(OnLabelEnter);
                    _manipulative.AddPointerExitListener(OnLabelExit);

                    break;
            }

            if (!string.IsNullOrEmpty(_data.Label) && _label != null)
            {
                // Example: "cat-dog,short pig" splits into "cat", "dog" and "short pig". "short"
                // is removed case-insensitively, then each piece is trimmed, giving "cat", "dog"
                // and "pig". With labelLeadingDash the result is "-cat<br>-dog<br>-pig".
                var strings = _autoLineBreakerRule
                    .Split(_data.Label)
                    .ToList();

                // Empty pieces are dropped before "short" is removed. A piece that is only "short"
                // therefore becomes an empty line rather than being removed.
                strings.RemoveAll(s => string.IsNullOrEmpty(s));

                // The match is a plain substring, so "Shortcut" would also become "cut".
                var regex = new Regex("short", RegexOptions.IgnoreCase);

                for (var i = 0; i < strings.Count; i++)
                {
                    strings[i] = regex.Replace(strings[i], "");
                }

                for (var i = 0; i < strings.Count; i++)
                {
                    strings[i] = strings[i].Trim();
                }

                if (labelLeadingDash)
                {
                    for (var i = 0; i < strings.Count; i++)
                    {
                        strings[i] = $"-{strings[i]}";
                    }
                }

                var str = string.Join("<br>", strings);
                _label.text = str;
            }
            _highlight?.SetActive(false);
            _backPanel?.SetActive(false);
        }

        /// <summary>
        /// Cancels any running label audio and unsubscribes both events registered in Setup.
        /// Setting the field to null lets a later PlayLabelSound start from scratch.
        /// </summary>
        public void Deinit()
        {
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;

            _gameBlockEvent.DeRegister(GameBlockEventTriggered);
            _activityEvents.PauseEvent.DeRegister(GameBlockEventTriggered);
        }

        /// <summary>
        /// Returns null for an empty key. Otherwise it copies the theme's FeedbackImage material,
        /// so setting the texture does not change the shared asset. It then loads the texture under
        /// the current round's addressable label and sets it as the copy's _BaseMap.
        /// </summary>
        protected async UniTask<Material> LoadMaterialForImage(string addressableKey, Transform parent)
        {
            if (string.IsNullOrEmpty(addressableKey))
                return null;

            var mat = await _themeService.LoadAssetAsync<Material>(_feedbackImage);
            var value = UnityEngine.Object.Instantiate(mat);

            var texture = await _addressableLoader.LoadAssetAsync<Texture2D>(addressableKey, new List<string>()
            {
                _runtimeDataService.RuntimeData.AddressableRoundLabel
            });

            value.SetTexture(BaseMap, texture);
            return value;
        }

        /// <summary>
        /// Showing the label also fires the MoveApart trigger on the visual parent's Animator, if
        /// one is present. Hiding only deactivates the label.
        /// </summary>
        public void ShowLabel(bool show = true)
        {
            if (_label != null)
            {
                _label.gameObject.SetActive(show);

                if (show && _visualParent != null && _visualParent.GetComponent<Animator>() != null)
                {
                    _visualParent.GetComponent<Animator>().SetTrigger(_labelMoveAnimationKey);
                }
            }
        }

        /// <summary>
        /// True when every dropzone tag appears in the given tags; extra tags are allowed. Example:
        /// the dropzone has {a, b} and the draggable has {a, b, c}. The intersection has 2 items
        /// and the length is 2, so the result is true. Intersect yields distinct items, so a
        /// repeated dropzone tag can never match. Empty TrimmedTags matches anything.
        /// </summary>
        public bool CheckCorrectTags(string[] tags)
        {
            var commons = _data.TrimmedTags.Intersect(tags);
            return commons.ToList().Count == _data.TrimmedTags.Length;
        }

        /// <summary>
        /// False as soon as any occupied anchor holds a mismatched draggable. An empty dropzone
        /// counts as correct.
        /// </summary>
        public bool IsCorrect()
        {
            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken && !CheckCorrectTags(anchor.AttachedDraggable.Tags))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True if at least one occupied anchor holds a matching draggable, even when other anchors
        /// hold wrong ones.
        /// </summary>
        public bool HasCorrectAnswer()
        {
            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken && CheckCorrectTags(anchor.AttachedDraggable.Tags))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Offers the draggable to each anchor in list order and stops at the first anchor that
        /// accepts it. Returns false when no anchor accepts it.
        /// </summary>
        public bool AddDraggable(SortingDraggable draggable, bool useTween = true)
        {
            foreach (var anchor in _anchors)
            {
                var result = anchor.AttachDraggable(draggable, useTween);
                if (result)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Correct draggables are marked IsPersist so they stay put during this call and later
        /// calls. Only draggables that are not persisted are detached and returned.
        /// </summary>
        public List<SortingDraggable> RemoveAllDraggables()
        {
            var result = new List<SortingDraggable>();
            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken)
                {
                    if (!anchor.AttachedDraggable.IsPersist && CheckCorrectTags(anchor.AttachedDraggable.Tags))
                    {
                        anchor.AttachedDraggable.IsPersist = true;
                    }

                    if (!anchor.AttachedDraggable.IsPersist)
                    {
                        anchor.RemoveDraggable();
                        result.Add(anchor.AttachedDraggable);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Find returns null when no anchor holds dragItem, and calling RemoveDraggable on that
        /// null throws NullReferenceException.
        /// </summary>
        public void RemoveDraggable(SortingDraggable dragItem)
        {
            _anchors.Find(anchor => anchor.AttachedDraggable == dragItem).RemoveDraggable();
        }

        /// <summary>
        /// Collects attached draggables in anchor order and reattaches them, with a tween, to the
        /// first anchors. Example: [empty, A, empty, B] gives A to anchor 0 and B to anchor 1.
        /// </summary>
        public void Organize()
        {
            var attaches = new List<SortingDraggable>();
            _anchors.ForEach(anchor =>
            {
                if (anchor.IsTaken)
                    attaches.Add(anchor.AttachedDraggable);
                return;
            });
            for (int i = 0; i < attaches.Count; i++)
            {
                _anchors[i].AttachDraggable(attaches[i], true);
            }
        }

        /// <summary>
        /// The blurt's correct animation plays only when allCorrect is true. Matching draggables
        /// are highlighted in every case.
        /// </summary>
        public void CorrectHighlight(bool allCorrect = true)
       {
            if (allCorrect && _type == SortingDropzoneType.Blurt)
            {
                if (_blurt != null)
                {
                    _blurt.PlayAnimation(BlurtAction.Correct, PhonemeType.Other);
                }
            }

            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken && CheckCorrectTags(anchor.AttachedDraggable.Tags))
                {
                    anchor.AttachedDraggable.CorrectHighlight();
                }
            }
        }

        /// <summary>
        /// Every attached draggable gets the wrong highlight, including ones whose tags match.
        /// </summary>
        public void WrongHighlight()
        {
            if (_type == SortingDropzoneType.Blurt)
            {
                if (_blurt != null)
                {
                    _blurt.PlayAnimation(BlurtAction.Wrong, PhonemeType.Other);
                }
            }

            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken)
                {
                    anchor.AttachedDraggable.WrongHighlight();
                }
            }
        }

        /// <summary>
        /// The blurt plays Happy whatever the value of on, and the call waits for it. An image
        /// swaps between the highlight and normal materials only when a highlight material exists.
        /// </summary>
        public async UniTask LabelHighlight(bool on = true)
        {
            _backPanel?.SetActive(on);

            switch (_type)
            {
                case SortingDropzoneType.Blurt:
                    if (_blurt != null)
                    {
                        await _blurt.PlayAnimation(BlurtAction.Happy, PhonemeType.Other);
                    }
                    break;

                case SortingDropzoneType.Image:
                    if (_highlightImgMat != null)
                    {
                        if (on)
                            _img.material = _highlightImgMat;
                        else
                            _img.material = _imgMat;
                    }
                    break;
            }


        }

        /// <summary>
        /// Each call cancels the previous playback and creates a new source. The linked token stops
        /// the audio when the caller's token or this dropzone's source is cancelled.
        /// </summary>
        public async UniTask PlayLabelSound(CancellationToken cancellationToken = default)
        {
            _backPanel?.SetActive(true);

            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource?.Dispose();

            _cancellationTokenSource = new CancellationTokenSource();

            using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _cancellationTokenSource.Token))
            {
                switch (_type)
                {
                    case SortingDropzoneType.Blurt:
                        // The SIRead animation starts without being awaited, so it runs alongside
                        // the voice clip. The blurt case plays BlurtAudioAddressableKey, not
                        // AudioAddressablekey.
                        if (_blurt != null && !string.IsNullOrEmpty(_data.BlurtAudioAddressableKey))
                        {
                            _blurt.PlayAnimation(BlurtAction.SIRead, PhonemeType.Other);
                            await _audioService.PlayAudioUntilDone(_data.BlurtAudioAddressableKey, new List<string>()
                            {
                                _runtimeDataService.RuntimeData.AddressableRoundLabel
                            }, MixerGroupNames.VO, cancellationToken: linkedTokenSource.Token);
                        }
                        break;

                    case SortingDropzoneType.Image:
                        if (!string.IsNullOrEmpty(_data.AudioAddressablekey))
                        {
                            // The image shows its highlight material only while the clip plays,
                            // then returns to the normal material.
                            if (_highlightImgMat != null)
                                _img.material = _highlightImgMat;

                            await _audioService.PlayAudioUntilDone(_data.AudioAddressablekey, new List<string>()
                            {
                                _runtimeDataService.RuntimeData.AddressableRoundLabel
                            }, MixerGroupNames.VO, cancellationToken: linkedTokenSource.Token);

                            if (_highlightImgMat != null)
                                _img.material = _imgMat;
                        }
                        break;
                }

                _backPanel?.SetActive(false);
            }
        }

        public void BorderHighlight(bool on)
        {
            _highlight?.SetActive(on);
        }

        /// <summary>
        /// Each occupied anchor in turn is unhidden, and its tap animation and audio run together.
        /// After both finish the method waits delayBetweenAttached ms. With two items and the 500
        /// ms default, that adds 1 s of pauses. The border highlight stays on for the whole
        /// sequence.
        /// </summary>
        public async UniTask PlayAttached(int delayBetweenAttached = 500)
        {
            _highlight?.SetActive(true);
            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken)
                {
                    if (anchor.AttachedDraggable.IsHidden)
                        anchor.AttachedDraggable.Hide(false);

                    await UniTask.WhenAll(
                        anchor.AttachedDraggable.TapAnimation(),
                        _audioService.PlayAudioUntilDone(anchor.AttachedDraggable.AudioAddressableKey, new List<string>()
                        {
                               _runtimeDataService.RuntimeData.AddressableRoundLabel
                        }).AsUniTask()
                    );
                    await UniTask.Delay(delayBetweenAttached);
                }
            }
            _highlight?.SetActive(false);
        }


        /// <summary>
        /// PlayLabelSound is started without being awaited, so clicks do not block. A new click
        /// cancels the previous playback.
        /// </summary>
        protected void OnLabelClick(GameObject clickedObject)
        {
            PlayLabelSound();
        }

        /// <summary>
        /// The hover animation needs both a blurt and AudioAddressablekey.
        /// </summary>
        protected void OnLabelEnter(GameObject obj)
        {
            if (_blurt != null && !string.IsNullOrEmpty(_data.AudioAddressablekey)) 
            {
                _blurt.PlayAnimation(BlurtAction.Hover, PhonemeType.Other);
            }
        }

        protected void OnLabelExit(GameObject obj)
        {
            // Do nothing
        }

        protected override void OnInit()
        {
            // Do nothing
        }

        /// <summary>
        /// Returns the transform of the anchor holding this item, or null. A non-null item that is
        /// not a SortingDraggable makes the cast throw InvalidCastException.
        /// </summary>
        public override Transform GetDropTransform(IDragItem dragItem)
        {
            var dropAnchor = _anchors.Find(anchor => anchor.AttachedDraggable == (SortingDraggable)dragItem);
            if (dropAnchor != null)
            {
                return dropAnchor.transform;
            }

            return null;
        }

        /// <summary>
        /// Returns the item even when no anchor accepted it, because the result of AddDraggable is
        /// ignored.
        /// </summary>
        public override IDragItem AddDragItem(IDragItem dragItem)
        {
            AddDraggable((SortingDraggable)dragItem);
            return dragItem;
        }

        public override void RemoveDragItem(IDragItem dragItem)
        {
            RemoveDraggable((SortingDraggable)dragItem);
        }

        /// <summary>
        /// True when no anchor is free, including when there are no anchors at all.
        /// </summary>
        protected override bool CheckIfFull()
        {
            return _anchors.Find(anchor => !anchor.IsTaken) == null;
        }

        /// <summary>
        /// Items are listed in anchor order, skipping empty anchors.
        /// </summary>
        public override IDragItem[] GetDragItems()
        {
            var dragItems = new List<IDragItem>();
            foreach (var anchor in _anchors)
            {
                if (anchor.IsTaken)
                    dragItems.Add(anchor.AttachedDraggable);
            }
            return dragItems.ToArray();
        }

        /// <summary>
        /// block true makes the label's manipulative non-interactive, and false restores it.
        /// </summary>
        protected void GameBlockEventTriggered(bool block)
        {
            if (_manipulative != null)
                _manipulative.Interactable = !block;
        }
    }
}
