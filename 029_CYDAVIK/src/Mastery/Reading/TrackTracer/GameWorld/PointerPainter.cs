/*
 * Runs a letter-tracing exercise one stroke at a time, painting a TrailRenderer that follows
 * either the dragged blurt or, in animal mode, the pointer. Initialize caches scene references and
 * flattens the per-stroke serialized arrays into nested lists indexed by the canvas's
 * StrokeCounter. SetupStroke then copies that stroke's trackers, places the blurt, reveals guides
 * and finally the star. Trackers report back through RegisterTrace, which accepts them only in
 * order and raises TraceComplete when none remain. Locking a stroke bakes the live trail into a
 * static mesh. SetupGuides, SetupTrackers and SetupStrokeCollider fill the serialized per-stroke
 * data from child transforms.
 */
using System;
using System.Linq;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.External;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
    /// <summary>
    /// MonoBehaviour holding all per-letter stroke data; its injected services are filled by the
    /// container, and Initialize must run before any stroke method because nearly every method
    /// reads _paintCanvas.
    /// </summary>
    internal class PointerPainter : MonoBehaviour
    {
        [SerializeField] private bool _isAnimal;
        /// <summary>
        /// When set, the second stroke (StrokeCounter 1) is completed by tapping the blurt instead
        /// of dragging, and its guides and painting are skipped.
        /// </summary>
        [SerializeField] public bool _specialDotMechanic;
        [SerializeField] private TrailRenderer trailPrefab;
        [SerializeField] private List<GameObject> _strokeObjects;
        [SerializeField] private List<MeshRenderer> _strokeRenderers;
        [SerializeField] private GameObject _hiddenStrokeObject;
        [SerializeField] private MeshRenderer _hiddenStrokeRenderer;

        /// <summary>
        /// Exposes the live list that RegisterTrace shrinks, not the stored per-stroke list, so its
        /// count falls as the stroke is traced.
        /// </summary>
        public List<TraceTracker> CurrentPathPoints => _untracedTrackers;
        [SerializeField] private List<Transform> _blurtPositions;
        [SerializeField] private List<TraceTracker> _starPositions;
        [SerializeField] private List<Transform> _trailStartPositions;
        /// <summary>
        /// Indexes by the canvas's current StrokeCounter, so it throws if that counter reaches
        /// _starPositions.Count.
        /// </summary>
        public TraceTracker StarEndPosition => _starPositions[_paintCanvas.StrokeCounter];

        /// <summary>
        /// Serialized per-stroke slots, one per possible stroke up to _maxStrokeCount; SetupGuides
        /// and SetupTrackers rebuild these arrays if their length differs from that maximum.
        /// </summary>
        [SerializeField] private ListGameObjects[] _strokeGuideList = new ListGameObjects[4];
        [SerializeField] private ListGameObjects[] _strokePawList = new ListGameObjects[4];
        [SerializeField] private ListTrackers[] _strokeTrackerList = new ListTrackers[4];
        /// <summary>
        /// Flattened by SetupLists from the serialized arrays; only non-empty entries are added, so
        /// an index matches a stroke number only while no earlier stroke's list was empty.
        /// </summary>
        private List<List<TraceTracker>> _strokeTrackers = new List<List<TraceTracker>>();
        private List<List<GameObject>> _strokePathGuides = new List<List<GameObject>>();
        private List<List<GameObject>> _strokePawPathGuides = new List<List<GameObject>>();

        [SerializeField] private GameObject _baseOutlinedLetter;
        [SerializeField] private GameObject _solidWhiteLetter;
        [HideInInspector] public Mesh OutlineMesh;
        [HideInInspector] public Mesh SolidMesh;
        private Renderer _solidWhiteLetterRenderer;
        private Renderer _solidOutlineLetterRenderer;
        [SerializeField] private Material _solidMaterial;
        [SerializeField] private Material _texturedMaterial;
        [SerializeField] private Material _stencilRevealSolidMaterial;
        [SerializeField] private Material _stencilRevealTexturedMaterial;
        [SerializeField] private Material _transformedSolidMaterial;
        [SerializeField] public Material BackgroundMaterial;
        private Material _currentLockMaterial;
        [SerializeField] private Material _dottedLineMaterial;
        [SerializeField] private Material _texturedLineMaterial;
        [SerializeField] public List<PolygonCollider2D> _strokeColliders;
        [SerializeField] public GameObject _animalTransform;
        [SerializeField] private GameObject _heroAnimalObject;
        [SerializeField] private Animator _heroAnimalAnimator;
        [SerializeField] private Animator _lowercaseAnimator;
        [SerializeField] public Vector3 LetterOffset;
        [SerializeField] public Vector3 LetterScaleOffset;
        public Vector3 FaderScale;
        public Vector3 IntroScale;
        public Vector3 IntroOffset;
        public Vector3 LetterOffsetActivityComplete;
        private Collider _blurtCollider;
        private Collider _starCollider;
        [SerializeField] private Collider _animalCollider;
        private bool _traceCompleted;

        /// <summary>
        /// Starts with a no-op handler so Invoke can be called without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<bool> TraceComplete = _ => { };
        /// <summary>
        /// Trackers still to be hit for the current stroke, in the order they must be hit;
        /// RegisterTrace removes from the front.
        /// </summary>
        private List<TraceTracker> _untracedTrackers = new List<TraceTracker>();

        /// <summary>
        /// Every trail created since the last CleanupTrailMesh; the last entry is treated as the
        /// live trail by the lock, emit and follow code.
        /// </summary>
        private readonly List<TrailRenderer> _activeTrails = new List<TrailRenderer>();
        /// <summary>
        /// Baked mesh objects made by ConvertTrailToMesh, kept so CleanupTrailMesh can destroy
        /// them.
        /// </summary>
        private readonly List<GameObject> _trailMeshGameObjects = new List<GameObject>();
        /// <summary>
        /// Base trail width; InitializeNewTrail overwrites it with 120 in animal mode, and the new
        /// value stays for every later trail, including hidden ones.
        /// </summary>
        private float TRAIL_WIDTH = 300f;
        private bool _tracedInOrder = true;
        public bool PawprintsEnabled = false;

        [Inject] private IGameAudioService _gameAudioService;
        [Inject] private IInactivityService _inactivityService;
        [Inject] private ILearningAnalyticsService _learningAnalyticsService;
        [Inject] private IGameCoroutineService _coroutineService;

        private Camera _camera;
        public MeshRenderer PaintedMesh;
        public string Letter;
        public string LetterAnimal;
        private PaintCanvas _paintCanvas;
        public int StrokesRequired;
        [HideInInspector] public int _numberOfStrokes;

        public bool ShouldFollow;
        private ParticleSystem _activePaintParticle;
        private List<Renderer> _animalTransformRendererList;
        private readonly Vector3 _paintTrailScale = new Vector3(1f, 1f, 1f);
        private bool _paintingEnabled;
        /// <summary>
        /// Set when a trail is created and cleared only by ConvertTrailToMesh, so
        /// InitializeNewTrail makes at most one trail between bakes.
        /// </summary>
        private bool _trailRendererExists;

        /// <summary>
        /// Box thickness for tracker colliders; SetupTrackers uses these for the two axes other
        /// than the stroke width.
        /// </summary>
        private readonly float _trackerHeight = .001f;
        private readonly float _trackerDepth = .001f;

        private float _distanceDragged;
        private bool _trackDistance;
        private bool _trackTime;
        private float _timeElapsed;
        private Vector3 _previousPos;
        private int _maxStrokeCount = 4;
        /// <summary>
        /// Tween duration in seconds for the animal autofill, chosen in Update from the distance
        /// dragged.
        /// </summary>
        private float _autoFillSpeed;

        /// <summary>
        /// Set after ten seconds of animal dragging so the next Update takes the release branch
        /// even while the button is still held.
        /// </summary>
        private bool _pointerUpSwitch;

        #region Public Functions 

        /// <summary>
        /// Must run once before strokes start; it caches colliders, renderers and meshes and builds
        /// the nested stroke lists through SetupLists.
        /// </summary>
        public void Initialize(PaintCanvas paintCanvas, Camera cam)
        {
            _paintCanvas = paintCanvas;
            _camera = cam;
            _numberOfStrokes = 0;
            // The stroke count comes from how many stroke objects are assigned, not from the
            // tracker or guide lists.
            StrokesRequired = _strokeObjects.Count;
            _currentLockMaterial = _solidMaterial;

            // Pushes the outline to local z 4, the same depth LockNumeral gives finished strokes,
            // while the active stroke object sits at z 0.
            _baseOutlinedLetter.transform.localPosition = new Vector3(
                _baseOutlinedLetter.transform.localPosition.x,
                _baseOutlinedLetter.transform.localPosition.y,
                4f);
            _blurtCollider = _paintCanvas._blurtMover.gameObject.GetComponent<Collider>();
            _starCollider = _paintCanvas._starMesh.gameObject.GetComponent<Collider>();

            _solidWhiteLetterRenderer = _solidWhiteLetter.GetComponent<Renderer>();
            _solidOutlineLetterRenderer = _baseOutlinedLetter.GetComponent<Renderer>();

            // Reading MeshFilter.mesh gives each filter its own mesh instance, and these instances
            // are what the public fields expose.
            OutlineMesh = _baseOutlinedLetter.GetComponent<MeshFilter>().mesh;
            SolidMesh = _solidWhiteLetter.GetComponent<MeshFilter>().mesh;
            
            //Setup Lists for Strokes 

            SetupLists();
        }

        /// <summary>
        /// Locks the last live trail with the current lock material, destroys all trails and baked
        /// meshes, and then starts a fresh trail at the blurt that paints into the hidden stroke
        /// renderer. LockHiddenTrace needs at least one trail to exist.
        /// </summary>
        public void HandleHiddenStroke()
        {
            LockHiddenTrace();
            CleanupTrailMesh();
            PaintedMesh = _hiddenStrokeRenderer;
            _hiddenStrokeObject.transform.localPosition = Vector3.zero;
            _hiddenStrokeObject.SetActive(true);
            
            InitializeHiddenTrail();
        }

        public void FadeOut(bool instant)
        {
            // DOTween's third argument is the duration, so the fader always goes fully opaque;
            // instant only changes the time, giving 0 seconds instead of 1.
            float alphaValue = instant ? 0f : 1f;
            _paintCanvas.Fader.material.DOFade(1, "_Color", alphaValue);
        }

        public void FadeIn()
        {
            _paintCanvas.Fader.material.DOFade(0, "_Color", 1f);
        }

        public void FadeAnimalOutlineIn()
        {
            _solidOutlineLetterRenderer.material.DOFade(1, "_Color", 1f);
        }

        public void FadeAnimalOutlineOut()
        {
            // A zero duration hides the outline at once.
            _solidOutlineLetterRenderer.material.DOFade(0, "_Color", 0);
        }

        public void AlignZForHiddenStroke()
        {
            // Runs only when a hidden stroke exists, then moves it and every stroke object back to
            // z 4.
            if (_hiddenStrokeRenderer != null)
            {
                _hiddenStrokeRenderer.transform.localPosition = new Vector3(0,0,4);
                foreach (var i in _strokeObjects)
                {
                    i.transform.localPosition = new Vector3(0,0,4);
                }
            }
        }
        
        /// <summary>
        /// Coroutine for the game's coroutine service. With toggle true it recolours the solid
        /// letter, fades the animal renderers in and the letters out, plays the letter name,
        /// triggers the lowercase animation if there is an animator, and holds for five seconds.
        /// With toggle false it reverses the fades and waits two seconds. The inactivity timer is
        /// restarted around each wait.
        /// </summary>
        public IEnumerator<float> RevealLowercaseAnimalTransform(bool toggle)
        {
            // if this isn't built yet, create a list of references from object to 'fade in' / 'fade out'
            if (_animalTransformRendererList == null)
            {
                _animalTransformRendererList = new List<Renderer>();
                Renderer[] objects = _animalTransform.transform.GetComponentsInChildren<Renderer>();
                foreach (Renderer i in objects)
                {
                    _animalTransformRendererList.Add(i);
                }
            }

            if (toggle)
            {
                SwapToSolidAnimalColor();

                for (int i = 0; i < _animalTransformRendererList.Count; i++)
                {
                    _animalTransformRendererList[i].material.DOFade(1, "_Color", 1f);
                }

                _solidWhiteLetterRenderer.material.DOFade(0, "_Color", 1f);
                _solidOutlineLetterRenderer.material.DOFade(0, "_Color", 1f);
                _inactivityService.RestartTimer();
                yield return _coroutineService.WaitForSeconds(1f);
                // Waits until the canvas's letter-name coroutine finishes before the animation
                // runs.
                yield return _coroutineService.WaitUntilDone(_coroutineService.Run(_paintCanvas.PlayLetterName()));

                if (_lowercaseAnimator != null)
                {
                    PlayLowercaseAnimation();
                }

                _inactivityService.RestartTimer();
                yield return _coroutineService.WaitForSeconds(5f);
                _inactivityService.RestartTimer();
            }
            else
            {
                for (int i = 0; i < _animalTransformRendererList.Count; i++)
                {
                    _animalTransformRendererList[i].material.DOFade(0, "_Color", 1f);
                }

                _solidWhiteLetterRenderer.material.DOFade(1, "_Color", 1f);
                _inactivityService.RestartTimer();
                _solidOutlineLetterRenderer.material.DOFade(1, "_Color", 1f);

                yield return _coroutineService.WaitForSeconds(2f);
            }
        }

        public void SwapToSolidAnimalColor()
        {
            // ResetToSolidWhite hides the strokes and guides first, so only the recoloured solid
            // letter stays visible.
            ResetToSolidWhite();

            _solidWhiteLetterRenderer.material = _transformedSolidMaterial;
            _solidWhiteLetter.SetActive(true);
        }

        /// <summary>
        /// Locks whatever PaintedMesh the previous SetupStroke chose, unless this is a transition,
        /// and then sets up the stroke at the canvas's current StrokeCounter.
        /// </summary>
        public void GoToNextStroke(bool transitionStroke = false)
        {
            if (!transitionStroke)
                LockNumeral(_currentLockMaterial);
            SetupStroke();
        }

        /// <summary>
        /// The Unity null checks skip objects that were already destroyed; both lists are emptied
        /// afterwards so later lookups of the last trail see no stale entries.
        /// </summary>
        public void CleanupTrailMesh()
        {
            foreach (var trail in _activeTrails)
            {
                if (trail)
                    Destroy(trail.gameObject);
            }

            foreach (var go in _trailMeshGameObjects)
            {
                if (go)
                    Destroy(go);
            }
            
            _trailMeshGameObjects.Clear();
            _activeTrails.Clear();
        }

        /// <summary>
        /// Starts the stroke at the canvas's StrokeCounter. It logs a question-start analytics
        /// event, swaps in that stroke's trackers, shows its stroke object as PaintedMesh and,
        /// outside animal mode, places the blurt. Then it either arms the tap-only dot stroke or
        /// runs the guide reveal, which ends in PlaceStar.
        /// </summary>
        public void SetupStroke()
        {
            _inactivityService.RestartTimer();
            _paintCanvas.SetQuestionStartTime();
            _learningAnalyticsService.AddAnalyticsEvent(
                new QuestionStartEvent("stroke", Guid.NewGuid().ToString(), _paintCanvas.StrokeCounter));

            _paintCanvas._blurtMover.ResetBlurtMoverData();

            // Turns off the previous stroke's leftover trackers so late hits cannot reach
            // RegisterTrace.
            if (_untracedTrackers.Any())
            {
                foreach (var tracker in _untracedTrackers)
                {
                    tracker.Enabled = false;
                }
            }

            // Copies into a new list because RegisterTrace removes entries; the stored per-stroke
            // list keeps every tracker, so the stroke can be set up again.
            _untracedTrackers = new List<TraceTracker>();
            foreach (var tracker in _strokeTrackers[_paintCanvas.StrokeCounter])
            {
                _untracedTrackers.Add(tracker);
            }

            _traceCompleted = false;
            _paintCanvas._blurtMover.ResetDistanceData();

            SetupTrackers();

            // The active stroke sits at z 0, in front of locked strokes and the outline at z 4.
            _strokeObjects[_paintCanvas.StrokeCounter].transform.localPosition = new Vector3(0, 0, 0f);
            _strokeObjects[_paintCanvas.StrokeCounter].SetActive(true);

            PaintedMesh = _strokeRenderers[_paintCanvas.StrokeCounter];

            if (!_isAnimal)
            {
                PlaceBlurt();

                // Tap-only stroke: the helping hand is placed on the blurt one unit lower in z,
                // and only the star's position is set, without showing it. Painting and following
                // stay off.
                if (_paintCanvas.StrokeCounter == 1 && _specialDotMechanic == true) //accent_CircumflexMakers
                {
                    _paintCanvas._blurtMover.AllowDragging = false;
                    _paintCanvas._blurtMover.AllowTapping = true;
                    
                    var pos1 = _paintCanvas._blurtMover.transform.position;
                    _paintCanvas._helpingHandRef.position = new Vector3(pos1.x, pos1.y, pos1.z - 1);
                    _paintCanvas._helpingHandRef.gameObject.SetActive(true);
                    
                    PlaceStarPositionOnly();
                }
                else
                {
                    // The guide reveal runs on its own and calls PlaceStar when done, while
                    // painting is enabled right away.
                    _coroutineService.Run(ActivateStrokeGuides());
                    SetPaintingEnabled(true);
                    ShouldFollow = true;
                }
            }

            _inactivityService.RestartTimer();
        }

        public void PlaceBlurt()
        {
            // Takes x and y from the stroke's blurt position but keeps the blurt's own z.
            var newBlurtMoverPosition = new Vector3(_blurtPositions[_paintCanvas.StrokeCounter].position.x,
                _blurtPositions[_paintCanvas.StrokeCounter].position.y,
                _paintCanvas._blurtMover.gameObject.transform.position.z);
            _paintCanvas._blurtMover.gameObject.transform.position = newBlurtMoverPosition;
            _gameAudioService.Play("sfx_blurt_appears");
            // Dragging stays off until PlaceStar turns it on, after the guides have appeared.
            _paintCanvas._blurtMover.AllowDragging = false;
            _paintCanvas._blurtMover.gameObject.SetActive(true);
            _paintCanvas._blurtMover.BlurtBrushAnimator.SetTrigger("On");
        }

        public void PlaceStar()
        {
            var pos = _starPositions[_paintCanvas.StrokeCounter].transform.position;
            
            // The world z of -10 is overwritten at once by the local z of -10, so the star ends at
            // -10 in its parent's space.
            _paintCanvas._starEndpoint.transform.position = new Vector3(pos.x, pos.y, -10f);
            _paintCanvas._starEndpoint.transform.localPosition = new Vector3(
                _paintCanvas._starEndpoint.transform.localPosition.x,
                _paintCanvas._starEndpoint.transform.localPosition.y,
                -10f);
            
            // Replaces the collider cached in Initialize with this stroke's star-position
            // collider, which DoesBlurtIntersectStar then tests.
            _starCollider = _starPositions[_paintCanvas.StrokeCounter].gameObject.GetComponent<Collider>();
            
            _paintCanvas._starMesh.SetActive(true);
            _paintCanvas._starAnimator.SetTrigger("On");
            _paintCanvas._starIdleParticle.Play();
            _paintCanvas._blurtMover.AllowDragging = true;
            
            _inactivityService.RestartTimer();

            // With pawprints on, the trace-over-the-tracks prompt plays instead of the
            // drag-to-star prompt.
            if (!PawprintsEnabled)
            {
                _coroutineService.Run(_paintCanvas.PlayDragBlurtToStar());
            }
            else if (PawprintsEnabled)
            {
                _coroutineService.Run(_paintCanvas.PlayTraceOverTheTracks());
            }
        }
        
        /// <summary>
        /// Same placement as PlaceStar, but it shows nothing, enables no dragging and plays no
        /// audio.
        /// </summary>
        public void PlaceStarPositionOnly()
        {
            var pos = _starPositions[_paintCanvas.StrokeCounter].transform.position;
            _paintCanvas._starEndpoint.transform.position = new Vector3(pos.x, pos.y, -10f);
            _paintCanvas._starEndpoint.transform.localPosition = new Vector3(
                _paintCanvas._starEndpoint.transform.localPosition.x,
                _paintCanvas._starEndpoint.transform.localPosition.y,
                -10f);
            
            _starCollider = _starPositions[_paintCanvas.StrokeCounter].gameObject.GetComponent<Collider>();
            _inactivityService.RestartTimer();
        }


        /// <summary>
        /// Hides both guide sets of the previous stroke, then turns on the current stroke's guides
        /// (paw or normal) one at a time, 0.1 s apart. For example, eight guides take about 0.8 s
        /// before PlaceStar shows the star.
        /// </summary>
        public IEnumerator<float> ActivateStrokeGuides()
        {
            _inactivityService.RestartTimer();
            List<List<GameObject>> guideList = _strokePathGuides;
            
            if(PawprintsEnabled)
                guideList = _strokePawPathGuides;

            if (_paintCanvas.StrokeCounter != 0)
            {
                foreach (var guides in _strokePathGuides[_paintCanvas.StrokeCounter - 1])
                    guides.SetActive(false);

                foreach (var guides in _strokePawPathGuides[_paintCanvas.StrokeCounter - 1])
                    guides.SetActive(false);
            }

            foreach (var guide in guideList[_paintCanvas.StrokeCounter])
            {
                // Destroyed or missing guides are skipped, but the 0.1 s wait still happens for
                // them.
                if(guide != null && guide.gameObject != null)
                    guide.SetActive(true);
                yield return _coroutineService.WaitForSeconds(0.1f);
            }

            _inactivityService.RestartTimer();
            PlaceStar();
        }

        /// <summary>
        /// Flattens the serialized arrays for indices 0 to 3; each call appends, so the nested
        /// lists grow with every call.
        /// </summary>
        public void SetupLists()
        {
            for (int i = 0; i < _maxStrokeCount; i++)
            {
                if (_strokeGuideList[i].List_GO.Any() == true)
                    _strokePathGuides.Add(_strokeGuideList[i].List_GO);

                if (_strokePawList[i].List_GO.Any() == true)
                    _strokePawPathGuides.Add(_strokePawList[i].List_GO);

                if (_strokeTrackerList[i].List_Trackers.Any() == true)
                    _strokeTrackers.Add(_strokeTrackerList[i].List_Trackers);
            }
        }

        /// <summary>
        /// Switches to the textured stage: later locks use the textured material, live trails are
        /// cleared, current guides and stroke objects are hidden with a textured stencil material,
        /// and PawprintsEnabled makes later strokes use paw guides and the tracks prompt.
        /// </summary>
        public void SwapToAnimalTextures()
        {
            _solidWhiteLetter.SetActive(true);
            _currentLockMaterial = _texturedMaterial;
            CleanupTrailMesh();
            foreach (var guides in _strokePathGuides[_paintCanvas.StrokeCounter])
                guides.SetActive(false);

            foreach (var guides in _strokePawPathGuides[_paintCanvas.StrokeCounter])
                guides.SetActive(false);

            foreach (MeshRenderer stroke in _strokeRenderers)
            {
                stroke.material = _stencilRevealTexturedMaterial;
                stroke.gameObject.SetActive(false);
            }

            if (_hiddenStrokeRenderer != null)
            {
                _hiddenStrokeRenderer.material = _stencilRevealTexturedMaterial;
                _hiddenStrokeObject.SetActive(false);
            }

            PawprintsEnabled = true;
        }

        /// <summary>
        /// Hands each untraced tracker this painter and the blurt; SetupStroke calls this after
        /// swapping in the stroke's list.
        /// </summary>
        public void SetupTrackers()
        {
            foreach (var tracker in _untracedTrackers)
            {
                tracker.Initialize(this, _paintCanvas._blurtMover);
            }
        }

        /// <summary>
        /// Disabling stops the newest trail from emitting but keeps it. Enabling starts a trail
        /// only while the left button is held outside animal mode, and InitializeNewTrail ignores
        /// the call if one exists. Every untraced tracker follows the new state.
        /// </summary>
        public void SetPaintingEnabled(bool isEnabled)
        {
            if (!isEnabled)
            {
                if (_activeTrails.Count > 0)
                    _activeTrails[_activeTrails.Count - 1].emitting = isEnabled;
            }
            else
            {
                if (Input.GetMouseButton(0) && !_isAnimal)
                    InitializeNewTrail();
            }

            _paintingEnabled = isEnabled;

            foreach (var tracker in _untracedTrackers)
            {
                tracker.Enabled = isEnabled;
            }
        }

        /// <summary>
        /// Gives the finished stroke its revealed material, sends it back to z 4 and, if any trail
        /// exists, bakes the newest one into a mesh.
        /// </summary>
        public void LockNumeral(Material revealedPaintingMaterial)
        {
            PaintedMesh.material = revealedPaintingMaterial;
            PaintedMesh.transform.localPosition = new Vector3(0, 0, 4f);
            
            if (!_activeTrails.Any())
                return;
            
            ConvertTrailToMesh( _activeTrails[ _activeTrails.Count - 1] );
        }

        public void LockUppercaseTrace()
        {
            PaintedMesh.material = _currentLockMaterial;
            PaintedMesh.transform.localPosition = new Vector3(0, 0, 4);

            if (!_activeTrails.Any())
                return;
            
            ConvertTrailToMesh(_activeTrails[_activeTrails.Count - 1]);
        }

        /// <summary>
        /// Unlike the other lock methods it neither moves the mesh nor checks for a trail, so at
        /// least one trail must exist.
        /// </summary>
        public void LockHiddenTrace()
        {
            PaintedMesh.material = _currentLockMaterial;
            ConvertTrailToMesh(_activeTrails[_activeTrails.Count - 1]);
        }

        /// <summary>
        /// Accepts a hit only while painting and only from the first untraced tracker, so trackers
        /// must be crossed in list order and others are ignored. When the last is removed,
        /// TraceComplete fires with _tracedInOrder, which nothing in this class changes from true.
        /// </summary>
        public void RegisterTrace(TraceTracker tracker)
        {
            if (!_paintingEnabled)
                return;

            if (tracker != _untracedTrackers[0])
            {
                return;
            }
            
            Debug.Log("Registered: " + tracker);

            tracker.Enabled = false;
            _untracedTrackers.Remove(tracker);

            if (_untracedTrackers.Count == 0)
            {
                TraceComplete.Invoke(_tracedInOrder);
            }
        }

        #endregion

        #region Private Functions 

        /// <summary>
        /// Compares world-space axis-aligned bounds, so it reports overlap of the boxes, not exact
        /// collider contact.
        /// </summary>
        private bool DoesBlurtIntersectStar()
        {
            var blurtBounds = _blurtCollider.bounds;
            var starBounds = _starCollider.bounds;
            return blurtBounds.Intersects(starBounds);
        }

        /// <summary>
        /// Tweens the autofiller to this painter's position over dragSpeed seconds (1.5 s down to
        /// 0.4 s) and finishes in AutoFillAnimalTwo; the coroutine itself yields one frame.
        /// </summary>
        private IEnumerator<float> AutoFillAnimal(float dragSpeed)
        {
            _paintCanvas.AnimalAutofiller.SetActive(true);
            _paintCanvas.AnimalAutofiller.transform.DOMove(gameObject.transform.position, dragSpeed).OnComplete(
                AutoFillAnimalTwo);
            yield return 0;
        }

        /// <summary>
        /// Stops painting, plays the hero particles, removes the outline, locks with the solid
        /// material, bakes the newest trail and raises TraceComplete with true.
        /// </summary>
        private void AutoFillAnimalTwo()
        {
            SetPaintingEnabled(false);
            _paintCanvas.PlayHeroAnimalParticles();
            PopOffHeroAnimalOutline();
            LockNumeral(_solidMaterial);
            _paintCanvas.AnimalAutofiller.SetActive(false);
            _activeTrails[_activeTrails.Count - 1].emitting = false;
            ConvertTrailToMesh(_activeTrails[_activeTrails.Count - 1]);
            TraceComplete.Invoke(true);
        }

        /// <summary>
        /// Runs each frame only while painting is enabled. The first branch handles release, or a
        /// forced release after a timeout; the second handles an active drag, autofill or tween
        /// override. Since &amp;&amp; binds tighter than ||, _pointerUpSwitch alone takes the
        /// release branch.
        /// </summary>
        private void Update()
        {
            if (!_paintingEnabled)
                return;

            if (Input.GetMouseButtonUp(0) && !_paintCanvas._blurtMover.AutofillingStroke || _pointerUpSwitch)
            {
                _inactivityService.RestartTimer();
                _pointerUpSwitch = false;
                // A release ends the animal trace only after the pointer has hit the animal; the
                // flag is cleared first so a second release does not start another autofill.
                if (_isAnimal && _paintCanvas.CanCompleteAnimalTrace)
                {
                    _paintCanvas.CanCompleteAnimalTrace = false;
                    _trackDistance = false;
                    //Autofill this animal
                    _coroutineService.Run(AutoFillAnimal(_autoFillSpeed));
                }
            }
            else if (Input.GetMouseButton(0) &&
                _paintCanvas._blurtMover.IsDragging ||
                Input.GetMouseButton(0) &&
                _isAnimal ||
                _paintCanvas._blurtMover.AutofillingStroke ||
                _paintCanvas.TweenOverride) 
            {
                _inactivityService.RestartTimer();
                // Animal mode: the first frame whose ray hits _animalCollider starts tracking and
                // creates a trail. Later frames add the distance moved, move the trail toward the
                // pointer, and pick the autofill speed from the total.
                if (_isAnimal)
                {
                    if (_paintCanvas._animalHelpingHandTracer.IsTracing)
                    {
                        _paintCanvas._animalHelpingHandTracer.EndTrace();
                        _gameAudioService.Stop("narr_color_here_to_find_out");
                    }

                    RaycastHit hit;
                    var ray = _camera.ScreenPointToRay(Input.mousePosition);
                    bool isHit = Physics.Raycast(ray, out hit);
                    if (_paintCanvas.CanCompleteAnimalTrace==false)
                    {
                        if (isHit && hit.collider == _animalCollider)
                        {
                            var mousePos = _camera.ScreenToWorldPoint(Input.mousePosition);
                            _trackDistance = true;
                            _trackTime = true;
                            _timeElapsed = 0;
                            _distanceDragged = 0f;
                            _autoFillSpeed = 1.5f;
                            _previousPos = mousePos;
                            _paintCanvas.CanCompleteAnimalTrace = true;
                            _paintCanvas._animalHelpingHandTracer.EndTrace();
                            _gameAudioService.Stop("narr_color_here_to_find_out");
                            InitializeNewTrail();
                            _inactivityService.RestartTimer();
                        }
                    }
                    else if(_paintCanvas.CanCompleteAnimalTrace == true)
                    {
                        var dragPos = _camera.ScreenToWorldPoint(Input.mousePosition);
                        
                        if (_activeTrails.Any() == true)
                        {
                            _timeElapsed += Time.deltaTime;
                            var distance = Vector3.Distance(_previousPos, dragPos);
                            _distanceDragged += distance;
                            _previousPos = dragPos;
                            // Lerp clamps t to 1, so with frames longer than 1/80 s the trail
                            // jumps straight to the pointer; at 60 fps t is about 1.33.
                            _activeTrails[_activeTrails.Count - 1].transform.position = Vector3.Lerp(
                                _activeTrails[_activeTrails.Count - 1].transform.position,
                                new Vector3(dragPos.x, dragPos.y, 0), 
                                (Time.deltaTime * 80f));
                            
                            // A longer drag gives a faster fill: over 400 units gives 0.4 s, 250
                            // to 400 gives 0.8 s, 100 to 250 gives 1 s, and 100 or less keeps 1.5
                            // s. For example, 300 units gives 0.8 s.
                            if (_distanceDragged > 400)
                            {
                                _autoFillSpeed = .4f;
                            }
                            else if (_distanceDragged > 250)
                            {
                                _autoFillSpeed = .8f;
                            }
                            else if (_distanceDragged > 100)
                            {
                                _autoFillSpeed = 1f;
                            }
                            else
                            {
                                _autoFillSpeed = 1.5f;
                            }

                            //Test for End Policy
                            if (_timeElapsed > 10)
                            {
                                Debug.Log("Distance traveled: " + _distanceDragged);
                                _pointerUpSwitch = true;
                            }
                            
                        }
                    }
                }
                else
                {
                    // Blurt mode: the trail follows the blurt only after SetupStroke has set
                    // ShouldFollow.
                    if (!ShouldFollow)
                        return;

                    //Update position of trail
                    var pos = _paintCanvas._blurtMover.transform.position;

                    // this prevents a little line issue that draws between 'retries' after player releases mouse
                    if (Vector2.Distance(pos, _paintCanvas._blurtMover._lastGoodPosition) < 30f)
                        return;

                    // Moves the newest trail 90 percent of the way to the blurt each frame, at z
                    // 0; at least one trail must exist here.
                    _activeTrails[_activeTrails.Count - 1].transform.position = Vector3.Lerp(
                        _activeTrails[_activeTrails.Count - 1].transform.position,
                        new Vector3(pos.x, pos.y, 0), 0.9f);
                }
            }
        }

        /// <summary>
        /// Tweens the newest trail onto the star over 0.7 s, so the painted line closes on the
        /// endpoint.
        /// </summary>
        public void MoveLineToStar()
        {
            _activeTrails[_activeTrails.Count - 1].transform
                .DOMove(_paintCanvas._starEndpoint.gameObject.transform.position, 0.7f);
        }

        /// <summary>
        /// Makes the single live trail for the current stroke and counts it in _numberOfStrokes. It
        /// is parented to this object and keeps its world position. Animal trails start at the
        /// pointer with rounder caps and width 120; blurt trails start at the stroke's start point.
        /// </summary>
        public void InitializeNewTrail()
        {
            if (_trailRendererExists)
                return;

            _trailRendererExists = true;
            _numberOfStrokes++;
            var activeTrail = Instantiate(trailPrefab, transform, true);
            _activeTrails.Add(activeTrail);

            if (_isAnimal)
            {
                var mousePos = _camera.ScreenToWorldPoint(Input.mousePosition);
                var emitterPosition = activeTrail.transform;

                activeTrail.numCapVertices = 4;
                activeTrail.numCornerVertices = 2;

                emitterPosition.position = new Vector3(mousePos.x, mousePos.y, 0);
                TRAIL_WIDTH = 120f;
            }
            else
            {
                //Finding the position of trail
                activeTrail.transform.position = new Vector3(
                    _trailStartPositions[_paintCanvas.StrokeCounter].position.x,
                    _trailStartPositions[_paintCanvas.StrokeCounter].position.y, 0);
                // Adds the start point as the trail's first vertex, so the line begins exactly
                // there even before the blurt moves.
                activeTrail.AddPosition(new Vector3(
                    _trailStartPositions[_paintCanvas.StrokeCounter].position.x,
                    _trailStartPositions[_paintCanvas.StrokeCounter].position.y, 0));
            }

            // The multiplier scales both widths, so a 300 width is drawn at 315.
            activeTrail.widthMultiplier = 1.05f;
            activeTrail.emitting = true;
            activeTrail.startWidth = TRAIL_WIDTH;
            activeTrail.endWidth = TRAIL_WIDTH;
        }

        /// <summary>
        /// Unlike InitializeNewTrail it has no guard against an existing trail. It starts at the
        /// blurt's x and y and leaves widthMultiplier as the prefab sets it.
        /// </summary>
        public void InitializeHiddenTrail()
        {
            _trailRendererExists = true;
            _numberOfStrokes++;
            var activeTrail = Instantiate(trailPrefab, transform, true);
            _activeTrails.Add(activeTrail);
            
            //Finding the position of trail
            var blurt = _paintCanvas._blurtMover.transform.position;
            
            activeTrail.transform.position = new Vector3(blurt.x, blurt.y, 0);
            
            activeTrail.emitting = true;
            activeTrail.startWidth = TRAIL_WIDTH;
            activeTrail.endWidth = TRAIL_WIDTH;
        }

        public void ToggleLineEmit(bool toggle)
        {
            // Needs at least one trail; only the newest is toggled.
            _activeTrails[_activeTrails.Count - 1].emitting = toggle;
        }

        /// <summary>
        /// Converts the passed in startingTrailRenderer into a mesh that can be pieced into the background.
        /// </summary>
        /// <param name="theTrailRenderer">Trailrenderer to be converted into a mesh.</param>
        private void ConvertTrailToMesh(TrailRenderer theTrailRenderer)
        {
            // Clearing the flag lets InitializeNewTrail create the next stroke's trail.
            _trailRendererExists = false;
            //Step 1: get the parent of the TrailRenderer
            var parentContainer = theTrailRenderer.transform.parent;

            //Step 2: create a new empty Primitive to store this new mesh in.
            var newMeshGameObject = new GameObject();
            newMeshGameObject.name = theTrailRenderer.name + "GameObject";

            //Step3: create and Initializes a new Mesh for what was once a Trail Renderer.
            var newTrailMesh = new Mesh();
            theTrailRenderer.BakeMesh(newTrailMesh, true);
            newTrailMesh.name = theTrailRenderer.name + "Mesh";

            //Step 4: add the necessary MeshRenderer and MeshFilter Components to the new GameObject, and copy over the material and mesh.
            newMeshGameObject.AddComponent<MeshRenderer>();
            // Reading .material gives the baked mesh the trail's own material instance.
            newMeshGameObject.GetComponent<MeshRenderer>().material = theTrailRenderer.material;
            newMeshGameObject.AddComponent<MeshFilter>();
            newMeshGameObject.GetComponent<MeshFilter>().mesh = newTrailMesh;

            //Step 5: Reposition Paths
            newMeshGameObject.transform.SetParent(parentContainer);
            // Only z is forced to 0 after parenting, matching the z that trails are drawn at.
            newMeshGameObject.transform.localPosition = new Vector3(
                newMeshGameObject.transform.localPosition.x,
                newMeshGameObject.transform.localPosition.y,
                0);

            //Step 6: Deactivate the old trail renderer so the baked mesh is not covered by the next trail.
            theTrailRenderer.gameObject.SetActive(false);
            
            
            // The deactivated trail stays in _activeTrails, so lock and emit calls keep using it
            // as the newest until CleanupTrailMesh or a new trail.
            _trailMeshGameObjects.Add(newMeshGameObject);
        }

        /// <summary>
        /// Hides every stroke object and the hidden stroke if it exists, shows the solid letter and
        /// hides all guides of both kinds.
        /// </summary>
        public void ResetToSolidWhite()
        {
            foreach (MeshRenderer stroke in _strokeRenderers)
            {
                stroke.gameObject.SetActive(false);
            }

            if (_hiddenStrokeObject)
            {
                _hiddenStrokeObject.SetActive(false);
            }

            _solidWhiteLetter.SetActive(true);
            ResetPathGuides();
        }

        public void ResetPathGuides()
        {
            foreach (var guidesList in _strokePathGuides)
            {
                foreach (var guides in guidesList)
                {
                    guides.SetActive(false);
                }
            }

            foreach (var guidesList in _strokePawPathGuides)
            {
                foreach (var guides in guidesList)
                {
                    guides.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Clears trails and baked meshes, hides stroke 0 and the solid letter, and shows the hero
        /// animal with its React trigger.
        /// </summary>
        public void PlayHeroAnimalAnimation()
        {
            CleanupTrailMesh();
            _strokeObjects[0].SetActive(false);
            _solidWhiteLetter.SetActive(false);
            _heroAnimalObject.SetActive(true);
            _heroAnimalAnimator.SetTrigger("React");
        }

        public void PopOffHeroAnimalOutline()
        {
            _baseOutlinedLetter.SetActive(false);
        }

        public void PlayHeroAnimalIdle()
        {
            _heroAnimalAnimator.SetTrigger("Idle");
        }

        public void PlayLowercaseAnimation()
        {
            _lowercaseAnimator.SetTrigger("React");
            // The sound key ends with the upper-cased letter; for example, Letter "b" plays
            // "SFX_LetterAnimal_B".
            _gameAudioService.Play("SFX_LetterAnimal_" + Letter.ToUpper());
        }

        /// <summary>
        /// This functions copies each of Roots children and then adds it to a list  in the requeted stroke  .
        /// </summary>
        /// <param name="rootTrans">THe trasform whose children sould  be added to the shape list .</param>
        /// <param name="strokeNum">Stroke number to whose list will stroke be appended .</param>
        /// <param name="bPawGuides">True when the list reguyested is  that of paw guideds  .</param>
        public void SetupGuides(Transform rootTrans, int strokeNum, bool bPawGuides = false)
        {
            // If an array's length differs from _maxStrokeCount it is replaced by fresh entries,
            // which discards every stroke's existing guides, not just strokeNum's.
            if (_strokePawList.Length != _maxStrokeCount)
            {
                _strokePawList = new ListGameObjects[_maxStrokeCount];

                for (int i = 0; i < _strokePawList.Length; i++)
                {
                    _strokePawList[i] = new ListGameObjects();
                }
            }

            if (_strokeGuideList.Length != _maxStrokeCount)
            {
                _strokeGuideList = new ListGameObjects[_maxStrokeCount];

                for (int i = 0; i < _strokeGuideList.Length; i++)
                {
                    _strokeGuideList[i] = new ListGameObjects();
                }
            }

            List<GameObject> currentGuideList = null;

            // strokeNum must be 0 to 3; the chosen list is cleared and refilled with rootTrans's
            // children in sibling order, and that order is the reveal order.
            if (bPawGuides)
            {
                currentGuideList = _strokePawList[strokeNum].List_GO;
            }
            else
            {
                currentGuideList = _strokeGuideList[strokeNum].List_GO;
            }

            if (currentGuideList != null)
            {
                currentGuideList.Clear();

                for (int i = 0; i < rootTrans.childCount; ++i)
                {
                    currentGuideList.Add(rootTrans.GetChild(i).gameObject);
                }
            }
        }

        /// <summary>
        /// Sets up tracker data for this stroke .
        /// </summary>
        /// <param name="rootTrans">Trans whose childs are to be added to this objects `TraceTracker` list .</param>
        /// <param name="strokeNum">Stroke number belongs .</param>
        /// <param name="fWidth">Width of tracker .Default is 0.5 .</param>
        public void SetupTrackers(Transform rootTrans, int strokeNum, float fWidth = 0.5f)
        {
            // Overload used to build data, separate from the no-argument SetupTrackers that
            // initializes live trackers. A length mismatch rebuilds every stroke's slot, and a
            // null rootTrans leaves the stroke untouched.
            if (_strokeTrackerList.Length != _maxStrokeCount)
            {
                _strokeTrackerList = new ListTrackers[_maxStrokeCount];

                for (int i = 0; i < _strokeTrackerList.Length; i++)
                {
                    _strokeTrackerList[i] = new ListTrackers();
                }
            }

            if (_strokeTrackerList[strokeNum] != null && rootTrans != null)
            {
                if (_strokeTrackerList[strokeNum].List_Trackers == null)
                {
                    _strokeTrackerList[strokeNum].List_Trackers = new List<TraceTracker>();
                }

                _strokeTrackerList[strokeNum].List_Trackers.Clear();

                TraceTracker currentTrackerScript = null;
                Transform currentTrans = null;
                BoxCollider boxColliderRef = null;
                Vector3 lookAtTarget = Vector3.zero;
                int currentTargetIndex = 0;
                for (int i = 0; i < rootTrans.childCount; ++i)
                {
                    currentTrans = rootTrans.GetChild(i);

                    // Each tracker is aimed at the next child. The last child has no next one, so
                    // it looks back at the one before it and flips the direction, so it still
                    // points along the stroke. A single child has no neighbour, so it keeps its
                    // current facing.
                    currentTargetIndex = i + 1;

                    if (currentTargetIndex < rootTrans.childCount)
                    {
                        lookAtTarget = (rootTrans.GetChild(currentTargetIndex).position - currentTrans.position).normalized;
                    }
                    else if (i > 0)
                    {
                        currentTargetIndex = i - 1;
                        lookAtTarget = (rootTrans.GetChild(currentTargetIndex).position - currentTrans.position).normalized * -1f;
                    }

                    // LookAt takes a world point, so the unit direction is added to the tracker's
                    // own position.
                    currentTrans.LookAt(currentTrans.position + lookAtTarget, -Vector3.forward);

                    currentTrackerScript = currentTrans.GetComponent<TraceTracker>();

                    // Missing TraceTracker and BoxCollider components are added, so the method can
                    // run on bare child objects.
                    if (currentTrackerScript == null)
                    {
                        currentTrackerScript = currentTrans.gameObject.AddComponent<TraceTracker>();
                    }

                    boxColliderRef = currentTrans.GetComponent<BoxCollider>();

                    if (boxColliderRef == null)
                    {
                        boxColliderRef = currentTrans.gameObject.AddComponent<BoxCollider>();
                    }

                    boxColliderRef.size = new Vector3(fWidth, _trackerHeight, _trackerDepth);

                    _strokeTrackerList[strokeNum].List_Trackers.Add(currentTrackerScript);
                }
            }
        }

        /// <summary>
        /// Adds a collider onto the specified GameObject to block the mouse . 
        /// </summary>
        /// <param name="colliderObject">GameObject to which to add the collider onto .</param>
        /// <param name="strokeNum">THe stroke number for which this collider is being setup .</param>
        /// <param name="fWidth">Width of collider .Default is 0.01 .</param>
        public void SetupStrokeCollider(GameObject colliderObject, int strokeNum, float fWidth = 0.01f)
        {
            // Builds a closed outline around the stroke from its trackers, so the trackers for
            // strokeNum must already exist, oriented by SetupTrackers. An empty list leaves the
            // collider unchanged.
            var colliderTrackerList = _strokeTrackerList[strokeNum].List_Trackers;

            if (colliderTrackerList == null || colliderTrackerList.Count == 0)
            {
                return;
            }

            PolygonCollider2D polyColliderRef = colliderObject.GetComponent<PolygonCollider2D>();

            if (polyColliderRef == null)
            {
                polyColliderRef = colliderObject.AddComponent<PolygonCollider2D>();
            }

            List<Vector2> pathPoints = new List<Vector2>();

            // Outbound pass: each tracker is offset by fWidth to its left (negative right) and
            // turned into this object's local space; the cast to Vector2 drops z.
            for (int i = 0; i < colliderTrackerList.Count; ++i)
            {
                var tempPoint = (Vector2)this.transform.InverseTransformPoint(colliderTrackerList[i].transform.position +
                    (colliderTrackerList[i].transform.right * -fWidth));
                    
                pathPoints.Add(tempPoint);
            }

            // Return pass along the right side from the last tracker down to index 1; index 0 is
            // left out, so the path closes from tracker 1 straight back to tracker 0's left point.
            // Three trackers give five points.
            for (int i = colliderTrackerList.Count - 1; i > 0; i--)
            {
                var tempPoint = (Vector2)this.transform.InverseTransformPoint(colliderTrackerList[i].transform.position +
                    (colliderTrackerList[i].transform.right * fWidth));
                    
                pathPoints.Add(tempPoint);
            }

            if (pathPoints.Count > 0)
            {
                // Replaces path 0 of the polygon collider with the new outline.
                polyColliderRef.SetPath(0, pathPoints.ToArray());
            }
        }

        #endregion
    }
}
