/*
 * Runs one letter-tracing scene: it prepares the uppercase, lowercase and animal painters, plays
 * the intro, then steps through each stroke and reveal until the outro ends the game. Each painter
 * raises TraceComplete, which reaches OnTraceComplete; TraceCompleteSequence logs analytics and
 * hands off to HandleNextStep, which picks the next step from StrokeCounter, CurrentTraceState and
 * _uppercaseTraced. The passes run in order: uppercase solid, uppercase textured, animal painting,
 * lowercase solid, lowercase textured, then ActivityCompleteSequence and PlayOutro. Timed steps
 * are coroutines run through the coroutine service, and _currentPointerPainter, shared with the
 * blurt mover, is the painter being traced. SetupLetters must run before PlayIntro, because it
 * picks the blurts that the intro reparents.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.External;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Events;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.KrakenIoc.Core.V1.Interfaces;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Events;
using CYDAVIK.Mastery.Reading.LearningAnalytics.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Inactivity;
using CYDAVIK.Mastery.Reading.TrackTracer.GameData;
using CYDAVIK.Mastery.Reading.TrackTracer.Gameplay;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CYDAVIK.Mastery.Reading.TrackTracer.GameWorld
{
    internal class PaintCanvas : MonoBehaviour
    {
        /// <summary>
        /// Phases of tracing one painter, branched on by HandleNextStep. TraceAll has the same
        /// value as TraceSolid, so the two compare equal.
        /// </summary>
        public enum TraceStates
        {
            TraceSolid = 0,
            TraceTexture = 1,
            /// <summary>
            /// Entered when the uppercase textured pass ends and left in SetupLowercaseTrace;
            /// TraceCompleteSequence logs no question or submit events in this state.
            /// </summary>
            PaintAnimal = 2,
            TraceAll = TraceSolid
        }

        /// <summary>
        /// All four faders get the uppercase painter's background material in SetupLetters and
        /// start at zero alpha; ActivityCompleteSequence raises the three item faders to full alpha
        /// before moving the painters, then fades them back one by one.
        /// </summary>
        public MeshRenderer Fader;

        public MeshRenderer UppercaseFader;

        public MeshRenderer LowercaseFader;

        public MeshRenderer AnimalFader;

        public GameObject AnimalAutofiller;

        /// <summary>
        /// Gets the React trigger when the hero animal is shown in FinishAnimalTrace.
        /// </summary>
        public Animator UppercaseReactAnimator;

        /// <summary>
        /// Traced first, then moved beside the animal during animal painting; its Letter also picks
        /// the blurt colours and decides the arrow path trimming.
        /// </summary>
        [SerializeField] public PointerPainter _uppercasePainter;

        [SerializeField] public PointerPainter _lowercasePainter;

        [SerializeField] public PointerPainter _animalPainter;

        [SerializeField] public Transform _blurt1Attach;

        [SerializeField] public Transform _blurt2Attach;

        [SerializeField] public Animator _introAnimator;

        [SerializeField] public GameObject _pinkBlurt;

        [SerializeField] public GameObject _greenBlurt;

        [SerializeField] public GameObject _blueBlurt;

        [SerializeField] public GameObject _orangeBlurt;

        /// <summary>
        /// Primary colour lists, matched exactly against the uppercase painter's Letter as
        /// lowercase single-letter strings; together the four lists hold all 26 letters once each.
        /// Example: "t" is in the green list, so the green blurt leads.
        /// </summary>
        private List<string> _pinkList = new List<string> { "m", "c", "o", "u", "e", "q", "z" };

        private List<string> _greenList = new List<string> { "t", "n", "g", "h", "j", "w", "y" };

        private List<string> _blueList = new List<string> { "a", "i", "p", "r", "k", "x" };

        private List<string> _orangeList = new List<string> { "s", "b", "f", "d", "l", "v" };

        /// <summary>
        /// Secondary lists also hold all 26 letters once each, and for every letter they give a
        /// different colour than the primary lists, so the two intro blurts are never the same
        /// object; "t" gets the pink blurt here.
        /// </summary>
        private List<string> _pinkSecondaryList = new List<string> { "t", "b", "g", "h", "l", "w", "x" };

        private List<string> _greenSecondaryList = new List<string> { "s", "c", "f", "r", "k", "q" };

        private List<string> _blueSecondaryList = new List<string> { "m", "n", "o", "d", "e", "v", "y" };

        private List<string> _orangeSecondaryList = new List<string> { "a", "i", "p", "u", "j", "z" };

        /// <summary>
        /// The centre upper and lower points hold the letters after the intro; the left point holds
        /// the uppercase letter during animal painting; the complete points lay out all three
        /// painters in ActivityCompleteSequence.
        /// </summary>
        [SerializeField] private Transform _centerUpperAttachPoint;

        [SerializeField] private Transform _centerLowerAttachPoint;

        [SerializeField] private Transform _leftAttachPoint;

        [SerializeField] private Transform _rightAttachPoint;

        /// <summary>
        /// Parent for numeral instances made by TransitionToLetter.
        /// </summary>
        [SerializeField] private Transform _centeredAttachPoint;

        [SerializeField] private Transform _leftCompleteAttachPoint;

        [SerializeField] private Transform _rightCompleteAttachPoint;

        [SerializeField] private Transform _centeredCompleteAttachPoint;

        /// <summary>
        /// Material handed to the active numeral by LockNumeral.
        /// </summary>
        [SerializeField] private Material _revealedPaintingMaterial;

        /// <summary>
        /// Draggable brush shared with the current painter; its AllowDragging, AutofillingStroke,
        /// InvalidAttempts and TotalAttempts feed the completion sequences and the analytics
        /// events.
        /// </summary>
        [SerializeField] public BlurtMover _blurtMover;

        /// <summary>
        /// Target the blurt is tweened to when a stroke completes.
        /// </summary>
        [SerializeField] public GameObject _starEndpoint;

        [SerializeField] public GameObject _starMesh;

        [SerializeField] public Animator _starAnimator;

        [SerializeField] public ParticleSystem _starIdleParticle;

        [SerializeField] private ParticleSystem _traceCompleteParticle;

        [SerializeField] private ParticleSystemRenderer _traceCompleteParticleRenderer;

        [SerializeField] public Transform _helpingHandRef;

        [SerializeField] private Renderer _bgRenderer;

        /// <summary>
        /// Arrow that BeginArrowTrace moves along the current stroke path.
        /// </summary>
        [SerializeField] private GameObject _arrowGO;

        [SerializeField] private GameObject _uppercaseAttach;

        [SerializeField] private GameObject _lowercaseAttach;

        [SerializeField] private GameObject _animalCanvas;

        public GameObject LeftIntroAttach;

        public GameObject RightIntroAttach;

        public GameObject LeftOutroAttach;

        public GameObject RightOutroAttach;

        public Animator MainOutroAnimator;

        public Animator UppercaseOutroAnimator;

        public Animator LowercaseOutroAnimator;

        /// <summary>
        /// Recorded in PlayIntro one frame in and restored when the intro ends, because the intro
        /// reparents the primary blurt under _blurt1Attach.
        /// </summary>
        private Transform _blurtOriginalParent;

        /// <summary>
        /// Set true when PlayTraceOnePrompt starts, after the intro has finished.
        /// </summary>
        public bool _introFinished;

        /// <summary>
        /// Chosen by SetupBlurts from the uppercase letter; the primary drives BlurtBrushAnimator,
        /// while the secondary and its animator only appear in the intro and outro.
        /// </summary>
        private GameObject _primaryBlurt;

        private GameObject _secondaryBlurt;

        private Animator _secondaryBlurtAnimator;

        /// <summary>
        /// Baselines in Time.time seconds. Analytics durations are the time since the baseline
        /// times 1000, cast to long, so 2.3456 s becomes 2345 ms.
        /// </summary>
        private float _questionStartTime;

        private float _roundStartTime;

        /// <summary>
        /// These particle systems are reparented onto whichever painter they play for, and their
        /// shape and renderer meshes are swapped to that painter's meshes.
        /// </summary>
        public ParticleSystem LetterCompletePS;

        public ParticleSystemRenderer FillParticle;

        public ParticleSystemRenderer OutlineParticle;

        public ParticleSystem ColorToPatternParticle;

        public ParticleSystem LetterAppearParticle;

        public ParticleSystemRenderer LetterAppearFill;

        public ParticleSystemRenderer LetterAppearOutline;

        public ParticleSystem HeroRevealParticle;

        /// <summary>
        /// Set to 1 when the animal round and the lowercase round start; sent as the round index in
        /// the uppercase textured RoundEndEvent.
        /// </summary>
        public int RoundCounter;

        /// <summary>
        /// True from BeginArrowTrace until ResetArrowTrace.
        /// </summary>
        public bool ArrowIsTracing;

        /// <summary>
        /// Painter being traced: SetupLetters sets the uppercase painter,
        /// SwapToUpperCaseAnimalReveal the animal painter and SetupLowercaseTrace the lowercase
        /// painter; PlayLetterAppearParticles with an argument also overwrites it.
        /// </summary>
        public PointerPainter CurrentPointerPainter
        {
            get { return _currentPointerPainter; }
        }

        /// <summary>
        /// Taken from the animal painter's object in SetupLetters and started once animal painting
        /// is enabled.
        /// </summary>
        [HideInInspector] public HelpingHandTracer _animalHelpingHandTracer;

        [HideInInspector] public bool CanCompleteAnimalTrace;

        private PointerPainter _currentPointerPainter;

        [Inject] private IGameAudioService GameAudioService;

        [Inject] private IInactivityService InactivityService;

        public GameplayController<BasicGameplaySettings> MainGameplayController;

        [Inject] private IInjector _injector;

        [Inject] private IAnimatedTextureFactory _animatedTextureFactory;

        [Inject] private IGameDataService _gameDataService;

        [Inject] private ILearningAnalyticsService _learningAnalyticsService;

        [Inject] private IGameCoroutineService _coroutineService;

        public Camera _mainCamera;

        [SerializeField] private List<PointerPainter> _numeralPrefabs;

        private PointerPainter _activeNumeral;

        private HelpingHandTracer _activeHelpingHand;

        private bool _didTraceInOrder;

        /// <summary>
        /// Becomes true after the uppercase textured pass. It separates the two TraceTexture
        /// branches of HandleNextStep and silences the first-stroke prompts.
        /// </summary>
        private bool _uppercaseTraced;

        /// <summary>
        /// Zero-based index of the stroke in the current pass, reset to 0 at each pass change;
        /// HandleNextStep raises it only while it is below StrokesRequired minus one.
        /// </summary>
        [HideInInspector] public int StrokeCounter;

        /// <summary>
        /// Handle to the arrow path tween, kept so ResetArrowTrace can stop it.
        /// </summary>
        [HideInInspector] public Tween ArrowTween;

        /// <summary>
        /// True only while TraceCompleteSequence tweens the blurt to the star; cleared at the start
        /// of HandleNextStep.
        /// </summary>
        public bool TweenOverride;

        public TraceStates CurrentTraceState;

        /// <summary>
        /// Starts with a no-op handler, so invoking it is never null. Painters subscribe the
        /// delegate Complete holds at the time of SetupLetters or TransitionToLetter, so listeners
        /// must be added before those calls to be reached; they receive the painter's bool.
        /// </summary>
        public event Action<bool> Complete = (p) => { };

        /// <summary>
        /// Must run before SetupLetters or TransitionToLetter, which pass _mainCamera to the
        /// painters.
        /// </summary>
        public void Initialize(Camera camera)
        {
            _mainCamera = camera;
        }

        private void Awake()
        {
        }

        /// <summary>
        /// This controller receives GameEnd at the end of ActivityCompleteSequence.
        /// </summary>
        public void SetupReferences(GameplayController<BasicGameplaySettings> gameplayController)
        {
            MainGameplayController = gameplayController;
        }

        /// <summary>
        /// Replaces any previous numeral with a new instance of the prefab at index number under
        /// the centred attach point; number must be a valid index into _numeralPrefabs or the list
        /// indexer throws. The new numeral starts with painting disabled.
        /// </summary>
        public void TransitionToLetter(int number)
        {
            if (_activeNumeral != null)
            {
                // Unity destroys the object at the end of the frame, not at once.
                Destroy(_activeNumeral.gameObject);
            }

            _activeNumeral = Instantiate(_numeralPrefabs[number], _centeredAttachPoint);
            _activeNumeral.TraceComplete += OnTraceComplete;
            _activeNumeral.TraceComplete += Complete;
            // Snaps the numeral to the attach point's world position, overriding the prefab's own
            // offset.
            _activeNumeral.transform.position = _activeNumeral.transform.parent.position;
            _activeNumeral.Initialize(this, _mainCamera);
            _activeNumeral.SetPaintingEnabled(false);
        }

        /// <summary>
        /// Plays on the current painter. SetParent with false keeps local values, so copying
        /// localPosition puts the emitter where the painter sits; it emits from the outline mesh
        /// while the renderers draw the solid and outline meshes.
        /// </summary>
        public void PlayTraceCompleteParticles()
        {
            _currentPointerPainter.AlignZForHiddenStroke();
            LetterCompletePS.transform.SetParent(CurrentPointerPainter.transform.parent, false);
            LetterCompletePS.transform.localPosition = CurrentPointerPainter.transform.localPosition;

            var shape = LetterCompletePS.shape;
            shape.mesh = CurrentPointerPainter.OutlineMesh;

            FillParticle.mesh = CurrentPointerPainter.SolidMesh;
            OutlineParticle.mesh = CurrentPointerPainter.OutlineMesh;

            LetterCompletePS.Play();
        }

        /// <summary>
        /// A painter passed here becomes the current painter for good, not only for the particles;
        /// ActivityCompleteSequence relies on this, because the narration after each call reads
        /// _currentPointerPainter.Letter.
        /// </summary>
        public void PlayLetterAppearParticles(PointerPainter painter = null)
        {
            if (painter != null)
            {
                _currentPointerPainter = painter;
            }   
            
            var transform1 = LetterAppearParticle.transform;
            
            transform1.SetParent(CurrentPointerPainter.transform.parent, false);
            transform1.localPosition = CurrentPointerPainter.transform.localPosition;
            // A zero local scale falls back to one, so the particles never take on a collapsed
            // scale.
            transform1.localScale = CurrentPointerPainter.transform.localScale != Vector3.zero
                ? CurrentPointerPainter.transform.localScale
                : Vector3.one;

            var shape = LetterAppearParticle.shape;
            shape.mesh = CurrentPointerPainter.SolidMesh;

            LetterAppearFill.mesh = CurrentPointerPainter.SolidMesh;
            LetterAppearOutline.mesh = CurrentPointerPainter.OutlineMesh;

            LetterAppearParticle.Play();
        }

        /// <summary>
        /// Always uses the uppercase painter, whose colour changes to the solid animal colour in
        /// FinishAnimalTrace.
        /// </summary>
        public void PlayColorPatternParticles()
        {
            ColorToPatternParticle.transform.SetParent(_uppercasePainter.transform.parent, false);
            ColorToPatternParticle.transform.localPosition = _uppercasePainter.transform.localPosition;

            var shape = ColorToPatternParticle.shape;
            shape.mesh = _uppercasePainter.SolidMesh;

            
            ColorToPatternParticle.Play();
        }

        public void PlayHeroAnimalParticles()
        {
            var heroRevealParticleTransform = HeroRevealParticle.transform;
            // SetParent without false keeps the world transform; localPosition is then overwritten
            // so the particles sit on the animal painter.
            heroRevealParticleTransform.SetParent(_animalPainter.transform.parent);
            heroRevealParticleTransform.localPosition = _animalPainter.transform.localPosition;

            HeroRevealParticle.Play();
        }

        /// <summary>
        /// Wires the three painters: each TraceComplete gets both OnTraceComplete and Complete,
        /// dependencies are injected, and the state starts at TraceSolid with the uppercase painter
        /// current and hidden until the intro. A second call would add the handlers again, and each
        /// completion would then run its sequence twice.
        /// </summary>
        public void SetupLetters()
        {
            _injector.Inject(_blurtMover);
            _injector.Inject(_lowercaseAttach.GetComponent<MasteryInteractable>());
            _injector.Inject(_animalCanvas.GetComponent<MasteryInteractable>());

            _uppercasePainter.gameObject.SetActive(false);
            _uppercasePainter.TraceComplete += OnTraceComplete;
            _uppercasePainter.TraceComplete += Complete;
            _uppercasePainter.Initialize(this, _mainCamera);
            _injector.Inject(_uppercasePainter);
            _bgRenderer.material = _uppercasePainter.BackgroundMaterial;
            Debug.Log("Set up letters.");

            _lowercasePainter.TraceComplete += OnTraceComplete;
            _lowercasePainter.TraceComplete += Complete;
            _lowercasePainter.Initialize(this, _mainCamera);
            _injector.Inject(_lowercasePainter);

            _animalPainter.TraceComplete += OnTraceComplete;
            _animalPainter.TraceComplete += Complete;
            _animalPainter.Initialize(this, _mainCamera);

            // The animal painter's object is expected to carry a HelpingHandTracer; it is injected
            // before Initialize.
            _animalHelpingHandTracer = _animalPainter.gameObject.GetComponent<HelpingHandTracer>();
            _injector.Inject(_animalHelpingHandTracer);
            _animalHelpingHandTracer.Initialize();

            _injector.Inject(_animalPainter);

            CurrentTraceState = TraceStates.TraceSolid;
            _currentPointerPainter = _uppercasePainter;
            _blurtMover.CurrentPointerPainter = _currentPointerPainter;

            // All faders take the uppercase painter's background material and are set to zero
            // alpha by zero-duration fades, so they start transparent.
            Fader.material = _uppercasePainter.BackgroundMaterial;
            UppercaseFader.material = _uppercasePainter.BackgroundMaterial;
            LowercaseFader.material = _uppercasePainter.BackgroundMaterial;
            AnimalFader.material = _uppercasePainter.BackgroundMaterial;

            Fader.material.DOFade(0f, "_Color", 0f);
            UppercaseFader.material.DOFade(0f, "_Color", 0f);
            LowercaseFader.material.DOFade(0f, "_Color", 0f);
            AnimalFader.material.DOFade(0f, "_Color", 0f);
            // Runs last because it reads _uppercasePainter.Letter and sets the blurt mover's
            // animator.
            SetupBlurts();
        }

        public IEnumerator<float> PlayIntro()
        {
            // Waits one frame before recording the primary blurt's parent, which is restored at
            // the end of the intro.
            yield return Timing.WaitForOneFrame;
            _blurtOriginalParent = _primaryBlurt.transform.parent;

            // A zero IntroScale keeps the painter's current scale.
            _uppercasePainter.gameObject.transform.localScale = _uppercasePainter.IntroScale != Vector3.zero
                ? _uppercasePainter.IntroScale
                : _uppercasePainter.gameObject.transform.localScale;
            
            _lowercasePainter.gameObject.transform.localScale = _lowercasePainter.IntroScale != Vector3.zero
                ? _lowercasePainter.IntroScale
                : _lowercasePainter.gameObject.transform.localScale;
                
            _lowercasePainter.gameObject.transform.localPosition = _lowercasePainter.IntroOffset != Vector3.zero
                ? _lowercasePainter.IntroOffset
                : Vector3.zero;

            _uppercasePainter.gameObject.SetActive(true);
            _lowercasePainter.gameObject.SetActive(true);

            _primaryBlurt.transform.SetParent(_blurt1Attach, false);
            _primaryBlurt.gameObject.SetActive(true);

            _secondaryBlurt.transform.SetParent(_blurt2Attach, false);
            _secondaryBlurt.SetActive(true);

            // The primary blurt gets BlurtInt 0 and the secondary 1, the same as in PlayOutro.
            _blurtMover.BlurtBrushAnimator.SetInteger("BlurtInt", 0);
            _secondaryBlurtAnimator.SetInteger("BlurtInt", 1);

            _blurtMover.BlurtBrushAnimator.SetTrigger("Intro");
            _secondaryBlurtAnimator.SetTrigger("Intro");

            yield return _coroutineService.WaitForSeconds(0.1f);

            _introAnimator.SetTrigger("PlayAnim");
            _introAnimator.SetTrigger("Play");
            PlaySound("SFX_Intro");

            // Each loop moves on only once layer 0 of the intro animator is in a state with that
            // tag, so the narration timing is set by the animator's clips.
            while (!_introAnimator.GetCurrentAnimatorStateInfo(0).IsTag("VOUpper"))
            {
                yield return Timing.WaitForOneFrame;
            }

            PlaySound("narr_letter_uppercase_" + _currentPointerPainter.Letter);

            while (!_introAnimator.GetCurrentAnimatorStateInfo(0).IsTag("VOLower"))
            {
                yield return Timing.WaitForOneFrame;
            }

            PlaySound("narr_letter_lowercase_" + _currentPointerPainter.Letter);

            while (!_introAnimator.GetCurrentAnimatorStateInfo(0).IsTag("VOTrace"))
            {
                yield return Timing.WaitForOneFrame;
            }

            PlaySound("narr_lets_trace_them");

            while (_introAnimator != null && !_introAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Finished"))
            {
                yield return Timing.WaitForOneFrame;
            }
            
            // Only the uppercase painter is faded out; both painters are turned off after 1.2 s.
            _uppercasePainter.FadeOut(false);
            yield return _coroutineService.WaitForSeconds(1.2f);
            
            _uppercasePainter.gameObject.SetActive(false);
            _lowercasePainter.gameObject.SetActive(false);

            _uppercasePainter.gameObject.transform.SetParent(_centerUpperAttachPoint, false);
            _lowercasePainter.gameObject.transform.SetParent(_centerLowerAttachPoint, false);

            _uppercasePainter.gameObject.transform.localPosition = _uppercasePainter.LetterOffset;
            _lowercasePainter.gameObject.transform.localPosition = _lowercasePainter.LetterOffset;

            // The intro scale is reset to one now that the letters sit at their centre attach
            // points.
            _uppercasePainter.gameObject.transform.localScale = Vector3.one;
            _lowercasePainter.gameObject.transform.localScale = Vector3.one;

            _blurtMover.gameObject.SetActive(false);
            _primaryBlurt.transform.SetParent(_blurtOriginalParent, false);
            _secondaryBlurt.SetActive(false);

            // Started as its own coroutine rather than awaited, so PlayIntro returns at once.
            _coroutineService.Run(PlayTraceOnePrompt());
        }

        /// <summary>
        /// Places both blurts at the outro points and starts their animations, then fires the
        /// lowercase and uppercase outro animators when the main animator reaches PlayLower and
        /// PlayUpper. It returns at the Finished tag, which ActivityCompleteSequence waits on.
        /// </summary>
        public IEnumerator<float> PlayOutro()
        {
            _primaryBlurt.transform.SetParent(LeftOutroAttach.transform, false);
            _secondaryBlurt.transform.SetParent(RightOutroAttach.transform, false);
            _primaryBlurt.gameObject.SetActive(true);
            _secondaryBlurt.gameObject.SetActive(true);

            _blurtMover.BlurtBrushAnimator.SetInteger("BlurtInt", 0);
            _secondaryBlurtAnimator.SetInteger("BlurtInt", 1);

            _blurtMover.BlurtBrushAnimator.SetTrigger("Outro");
            _secondaryBlurtAnimator.SetTrigger("Outro");
            PlaySound("SFX_Outro");
            MainOutroAnimator.SetTrigger("Play");

            while (!MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("PlayLower"))
            {
                yield return Timing.WaitForOneFrame;
            }

            LowercaseOutroAnimator.SetTrigger("Outro");

            while (!MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("PlayUpper"))
            {
                yield return Timing.WaitForOneFrame;
            }

            UppercaseOutroAnimator.SetTrigger("Outro");

            while (!MainOutroAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Finished"))
            {
                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// Picks the primary and secondary blurt from the colour lists by the uppercase letter and
        /// turns on only the primary. Example: "a" is in the blue primary and orange secondary
        /// lists, so the blue blurt drives BlurtBrushAnimator and the orange one plays beside it.
        /// </summary>
        private void SetupBlurts()
        {
            if (_greenList.Contains(_uppercasePainter.Letter))
            {
                Debug.Log("Found green.");
                _primaryBlurt = _greenBlurt;
                _greenBlurt.SetActive(true);
                _blurtMover.BlurtBrushAnimator = _greenBlurt.GetComponent<Animator>();
            }
            else if (_blueList.Contains(_uppercasePainter.Letter))
            {
                Debug.Log("Found blue.");
                _primaryBlurt = _blueBlurt;
                _blueBlurt.SetActive(true);
                _blurtMover.BlurtBrushAnimator = _blueBlurt.GetComponent<Animator>();
            }
            else if (_pinkList.Contains(_uppercasePainter.Letter))
            {
                Debug.Log("Found pink.");
                _primaryBlurt = _pinkBlurt;
                _pinkBlurt.SetActive(true);
                _blurtMover.BlurtBrushAnimator = _pinkBlurt.GetComponent<Animator>();
            }
            else if (_orangeList.Contains(_uppercasePainter.Letter))
            {
                Debug.Log("Found orange.");
                _primaryBlurt = _orangeBlurt;
                _orangeBlurt.SetActive(true);
                _blurtMover.BlurtBrushAnimator = _orangeBlurt.GetComponent<Animator>();
            }

            //set up secondary blurts
            if (_greenSecondaryList.Contains(_uppercasePainter.Letter))
            {
                _secondaryBlurt = _greenBlurt;
            }
            else if (_blueSecondaryList.Contains(_uppercasePainter.Letter))
            {
                _secondaryBlurt = _blueBlurt;
            }
            else if (_pinkSecondaryList.Contains(_uppercasePainter.Letter))
            {
                _secondaryBlurt = _pinkBlurt;
            }
            else if (_orangeSecondaryList.Contains(_uppercasePainter.Letter))
            {
                _secondaryBlurt = _orangeBlurt;
            }

            _secondaryBlurtAnimator = _secondaryBlurt.GetComponent<Animator>();
            // Animated textures are used only when the game data carries setup data; each blurt
            // gets its own controller, and both are passed to the blurt mover in turn.
            if (_gameDataService.BlurtAnimatedTextureDataPayload != null &&
                _gameDataService.BlurtAnimatedTextureDataPayload.AnimatedTextureSetupData != null)
            {
                var controller =
                    _animatedTextureFactory.Create(_blurtMover.BlurtBrushAnimator.gameObject,
                        _gameDataService.BlurtAnimatedTextureDataPayload.AnimatedTextureSetupData);
                _blurtMover.SetAnimatedTextureController(controller);

                controller = _animatedTextureFactory.Create(_secondaryBlurt.gameObject,
                    _gameDataService.BlurtAnimatedTextureDataPayload.AnimatedTextureSetupData);
                _blurtMover.SetAnimatedTextureController(controller);
            }
        }

        /// <summary>
        /// Acts on the numeral from TransitionToLetter, which must run first; painting and the
        /// helping hand's trace are switched on or off together.
        /// </summary>
        public void SetPaintingEnabled(bool enabled)
        {
            _activeNumeral.SetPaintingEnabled(enabled);
            if (enabled)
            {
                _activeHelpingHand.BeginTrace();
            }
            else
            {
                _activeHelpingHand.EndTrace();
            }
        }

        public void LockNumeral()
        {
            _activeNumeral.LockNumeral(_revealedPaintingMaterial);
        }

        /// <summary>
        /// Stroke count of the numeral made by TransitionToLetter.
        /// </summary>
        public int GetStrokeCount()
        {
            return _activeNumeral._numberOfStrokes;
        }

        public bool DidTraceInOrder()
        {
            return _didTraceInOrder;
        }

        /// <summary>
        /// Baseline for the QuestionEndEvent duration in TraceCompleteSequence.
        /// </summary>
        public void SetQuestionStartTime()
        {
            _questionStartTime = Time.time;
        }

        /// <summary>
        /// Handler for every painter's TraceComplete. The bool is not read here, but it reaches
        /// Complete's listeners.
        /// </summary>
        public void OnTraceComplete(bool inOrder)
        {
            _coroutineService.Run(TraceCompleteSequence());
        }

        /// <summary>
        /// Outside PaintAnimal, logs a QuestionEndEvent and a SubmitEvent for the finished stroke,
        /// then hands off to HandleNextStep.
        /// </summary>
        private IEnumerator<float> TraceCompleteSequence()
        {
            if (CurrentTraceState != TraceStates.PaintAnimal)
            {
                // Except on the second stroke (StrokeCounter 1) of a painter with
                // _specialDotMechanic, dragging is locked and the blurt is tweened over 0.2 s to
                // the star, keeping its own z, while the painter follows it.
                if (!CurrentPointerPainter._specialDotMechanic || StrokeCounter != 1)
                {
                    _blurtMover.AllowDragging = false;
                    TweenOverride = true;
                    _currentPointerPainter.ShouldFollow = true;
                    _blurtMover.gameObject.transform.DOMove(
                        new Vector3(_starEndpoint.transform.position.x, _starEndpoint.transform.position.y,
                            _blurtMover.gameObject.transform.position.z), 0.2f);
                    yield return _coroutineService.WaitForSeconds(0.2f);
                }

                // The duration counts from SetQuestionStartTime in milliseconds; the last argument
                // is StrokeCounter, the zero-based stroke index.
                var questionEndEvent =
                    new QuestionEndEvent((long)((Time.time - _questionStartTime) * 1000), "stroke",
                        Guid.NewGuid().ToString(), StrokeCounter);
                _learningAnalyticsService.AddAnalyticsEvent(questionEndEvent);

                // The first argument is true unless the stroke was autofilled; any invalid attempt
                // picks the multiple-attempts type, so InvalidAttempts 0 gives inputOneAttempt and
                // 2 gives inputMultipleAttempts.
                var submitEvent = new SubmitEvent(
                    !_blurtMover.AutofillingStroke,
                    _blurtMover.InvalidAttempts > 0
                        ? SubmitEvent.EventType.inputMultipleAttempts
                        : SubmitEvent.EventType.inputOneAttempt, null, null);

                submitEvent.AddField("attempts", _blurtMover.InvalidAttempts);
                _learningAnalyticsService.AddAnalyticsEvent(submitEvent);
            }

            _coroutineService.Run(HandleNextStep());
        }
        
        /// <summary>
        /// Ends the current drag and cleans up the painter, then branches: while strokes remain it
        /// celebrates and moves on; otherwise the state picks one of four pass endings. The
        /// stroke-count test comes before any state test, so its order matters.
        /// </summary>
        private IEnumerator<float> HandleNextStep()
        {
            Debug.Log("Trace was completed. Transition to next trace.");
            // A synthetic pointer-up on the painter ends any drag still in progress before the
            // trace is locked.
            ExecuteEvents.Execute(_currentPointerPainter.gameObject, new PointerEventData(EventSystem.current),
                ExecuteEvents.pointerUpHandler);
            TweenOverride = false;
            _currentPointerPainter.ShouldFollow = false;
            _blurtMover.CancelDrag();
            _currentPointerPainter.ResetPathGuides();
            _currentPointerPainter.LockUppercaseTrace();
            _currentPointerPainter.CleanupTrailMesh();


            // Example: with StrokesRequired 3, completions at StrokeCounter 0 and 1 come here and
            // the one at 2 goes to a state branch; with StrokesRequired 1 every completion skips
            // this branch. This also holds in PaintAnimal.
            if (StrokeCounter < _currentPointerPainter.StrokesRequired - 1)
            {
                _starAnimator.SetTrigger("Off");
                _starIdleParticle.Stop();
                PlaySound("sfx_stroke_complete");
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateSmall");
                _traceCompleteParticle.Play();
                yield return _coroutineService.WaitForSeconds(1.3f);
                _blurtMover.AllowDragging = false;
                _blurtMover.BlurtBrushAnimator.SetTrigger("Off");
                PlaySound("sfx_blurt_disappears");
                StrokeCounter++;
                _currentPointerPainter.GoToNextStroke();
            }
            else if (CurrentTraceState == TraceStates.TraceSolid)
            {
                // Solid pass finished: after the big celebration the same painter swaps to animal
                // textures, StrokeCounter returns to 0 and the state becomes TraceTexture before
                // the first textured stroke. The star stops here unless this is stroke 1 of a
                // _specialDotMechanic painter.
                if (!CurrentPointerPainter._specialDotMechanic || StrokeCounter != 1)
                {
                    _starAnimator.SetTrigger("Off");
                    _starIdleParticle.Stop();
                }

                _blurtMover.AllowDragging = false;
                PlaySound("sfx_stroke_complete");
                _traceCompleteParticle.Play();
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateSmall");
                yield return _coroutineService.WaitForSeconds(1.3f);
                var blurtSound = PlaySound("blurt_letter_" + _currentPointerPainter.Letter);

                // Polls the sound's promise each frame until it resolves.
                while (blurtSound.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(0.4f);
                yield return _coroutineService.WaitForSeconds(0.3f);
                PlayTraceCompleteParticles();
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateBig");
                PlaySound("sfx_trace_complete");
                yield return _coroutineService.WaitForSeconds(1.3f);
                _traceCompleteParticle.Stop();
                _blurtMover.AllowDragging = false;
                _blurtMover.BlurtBrushAnimator.SetTrigger("Off");
                PlaySound("sfx_blurt_disappears");
                _currentPointerPainter.SwapToAnimalTextures();
                StrokeCounter = 0;
                CurrentTraceState = TraceStates.TraceTexture;
                InactivityService.RestartTimer();
                yield return _coroutineService.WaitForSeconds(1.0f);

                var uppercase = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

                while (uppercase.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(1.3f);
                _currentPointerPainter.GoToNextStroke(true);
            }
            else if (CurrentTraceState == TraceStates.TraceTexture && !_uppercaseTraced)
            {
                // Uppercase textured pass finished: logs the gameplay round end, celebrates, then
                // moves to PaintAnimal, sets _uppercaseTraced and opens a free_round before
                // SwapToUpperCaseAnimalReveal.
                _blurtMover.AllowDragging = false;
                // Success is 1 when InvalidAttempts is below 3, so 2 gives 1 and 3 gives 0;
                // scaffolding counts as used when TotalAttempts is above 3.
                var roundEventEnd = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000),
                    _blurtMover.InvalidAttempts < 3 ? 1 : 0, "gameplay_round", Guid.NewGuid().ToString(), RoundCounter);

                roundEventEnd.SetAttempts(_blurtMover.TotalAttempts);
                roundEventEnd.SetUsedScaffolding(_blurtMover.TotalAttempts > 3);
                roundEventEnd.AddField("subject", CurrentPointerPainter.Letter.ToUpper());
                _learningAnalyticsService.AddAnalyticsEvent(roundEventEnd);

                _starAnimator.SetTrigger("Off");
                _starIdleParticle.Stop();

                PlaySound("sfx_stroke_complete");
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateSmall");
                _traceCompleteParticle.Play();
                yield return _coroutineService.WaitForSeconds(1.3f);
                var blurtSound = PlaySound("blurt_letter_" + _currentPointerPainter.Letter);
                while (blurtSound.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(0.4f);
                PlayTraceCompleteParticles();
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateBig");
                PlaySound("sfx_trace_complete");
                yield return _coroutineService.WaitForSeconds(1.3f);

                _traceCompleteParticle.Stop();
                _blurtMover.AllowDragging = false;
                _blurtMover.BlurtBrushAnimator.SetTrigger("Off");
                PlaySound("sfx_blurt_disappears");

                yield return _coroutineService.WaitForSeconds(1.0f);
                blurtSound = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

                while (blurtSound.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(2.5f);
                // The state and flag change before the animal reveal starts, so the next
                // completion lands in the PaintAnimal branch.
                CurrentTraceState = TraceStates.PaintAnimal;
                _uppercaseTraced = true;

                RoundCounter = 1;

                _roundStartTime = Time.time;
                var roundStartEvent =
                    new RoundStartEvent("free_round", Guid.NewGuid().ToString(), 0);
                roundStartEvent.SetTargetValue(1);
                roundStartEvent.AddField("subject", CurrentPointerPainter.LetterAnimal);
                _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);
                _coroutineService.Run(SwapToUpperCaseAnimalReveal());
            }
            else if (CurrentTraceState == TraceStates.PaintAnimal)
            {
                // The animal painting is finished; FinishAnimalTrace takes over.
                _blurtMover.AllowDragging = false;
                _coroutineService.Run(FinishAnimalTrace());
            }
            else if (CurrentTraceState == TraceStates.TraceTexture && _uppercaseTraced)
            {
                // Lowercase textured pass finished: celebrates, runs the lowercase animal reveal
                // twice (with true, then false), locks the trace and starts
                // ActivityCompleteSequence.
                _blurtMover.AllowDragging = false;

                if (!CurrentPointerPainter._specialDotMechanic || StrokeCounter != 1)
                {
                    _starAnimator.SetTrigger("Off");
                    _starIdleParticle.Stop();
                }

                PlaySound("sfx_stroke_complete");
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateSmall");
                _traceCompleteParticle.Play();
                yield return _coroutineService.WaitForSeconds(1.4f);
                var blurtSound = PlaySound("blurt_letter_" + _currentPointerPainter.Letter);
                while (blurtSound.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(0.4f);
                var uppercase = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

                while (uppercase.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(0.3f);
                PlayTraceCompleteParticles();
                _blurtMover.BlurtBrushAnimator.SetTrigger("CelebrateBig");
                PlaySound("sfx_trace_complete");
                yield return _coroutineService.WaitForSeconds(1.3f);
                _traceCompleteParticle.Stop();
                InactivityService.RestartTimer();
                _blurtMover.BlurtBrushAnimator.SetTrigger("Off");
                PlaySound("sfx_blurt_disappears");

                yield return _coroutineService.WaitForSeconds(2.5f);
                PlaySound("sfx_letteranimal_reveal");
                // WaitUntilDone keeps the two reveal coroutines in order, one after the other.
                yield return Timing.WaitUntilDone(
                    _coroutineService.Run(_currentPointerPainter.RevealLowercaseAnimalTransform(true)));

                InactivityService.RestartTimer();
                yield return Timing.WaitUntilDone(
                    _coroutineService.Run(_currentPointerPainter.RevealLowercaseAnimalTransform(false)));

                InactivityService.RestartTimer();
                var letterA = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

                while (letterA.State != PromiseState.Resolved)
                {
                    yield return Timing.WaitForOneFrame;
                }

                yield return _coroutineService.WaitForSeconds(1.5f);
                InactivityService.RestartTimer();
                _currentPointerPainter.LockUppercaseTrace();
                _coroutineService.Run(ActivityCompleteSequence());
            }

            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// Starts the animal narration and waits a fixed 1 s instead of waiting for the promise.
        /// </summary>
        public IEnumerator<float> PlayLetterName()
        {
            PlaySound("narr_animal_" + _currentPointerPainter.LetterAnimal);
            yield return _coroutineService.WaitForSeconds(1.0f);
        }

        /// <summary>
        /// First playable step: shows the uppercase letter, names it, opens the gameplay_round with
        /// StrokesRequired as its target, then sets up the first stroke.
        /// </summary>
        public IEnumerator<float> PlayTraceOnePrompt()
        {
            InactivityService.RestartTimer();
            _introFinished = true;

            _uppercasePainter.gameObject.SetActive(true);
            _uppercasePainter.FadeIn();
            PlayLetterAppearParticles();

            yield return _coroutineService.WaitForSeconds(1.5f);

            var blurtSound = PlaySound("narr_letter_uppercase_" + _currentPointerPainter.Letter);

            while (blurtSound.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            // The round clock starts after the narration, so round durations leave it out.
            _roundStartTime = Time.time;

            var roundStartEvent = new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), 0);
            roundStartEvent.SetTargetValue(CurrentPointerPainter.StrokesRequired);
            roundStartEvent.AddField("subject", CurrentPointerPainter.Letter.ToUpper());
            _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);

            yield return _coroutineService.WaitForSeconds(1.0f);

            CurrentPointerPainter.SetupStroke();
            InactivityService.RestartTimer();
        }

        /// <summary>
        /// Moves the uppercase letter to the left point and shows the animal painter, then makes
        /// the animal painter current and turns on its painting and helping hand.
        /// </summary>
        private IEnumerator<float> SwapToUpperCaseAnimalReveal()
        {
            InactivityService.RestartTimer();
            _currentPointerPainter.LockUppercaseTrace();
            yield return _coroutineService.WaitForSeconds(0.3f);
            _uppercasePainter.FadeOut(false);
            yield return _coroutineService.WaitForSeconds(1.0f);

            _uppercasePainter.gameObject.transform.SetParent(_leftAttachPoint.transform, false);
            _animalPainter.gameObject.transform.localPosition = _animalPainter.LetterOffset;
            _animalPainter.gameObject.SetActive(true);

            _uppercasePainter.FadeIn();
            // Plays on the uppercase painter, which is still current here; the switch to the
            // animal comes after.
            PlayLetterAppearParticles();
            yield return _coroutineService.WaitForSeconds(1.0f);

            _currentPointerPainter = _animalPainter;

            StrokeCounter = 0;

            _currentPointerPainter.SetupStroke();
            _blurtMover.CurrentPointerPainter = _currentPointerPainter;

            InactivityService.RestartTimer();

            // The letter "x" gets the ends-with prompt; every other letter gets the starts-with
            // prompt.
            var whatAnimal = _currentPointerPainter.Letter == "x"
                ? PlaySound("narr_what_animal_ends_with_this_letter")
                : PlaySound("narr_what_animal_starts_with_this_letter");
            
            while (whatAnimal.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }
            
            yield return _coroutineService.WaitForSeconds(0.2f);
            InactivityService.RestartTimer();
            _animalHelpingHandTracer.BeginTrace();
            _currentPointerPainter.SetPaintingEnabled(true);

            
            var colorHere = PlaySound("narr_color_here_to_find_out");

            while (colorHere.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }
            
            InactivityService.RestartTimer();

        }

        public IEnumerator<float> PlayDragBlurtToStar()
        {
            InactivityService.RestartTimer();
            // Prompts only before the first stroke of the uppercase passes.
            if (StrokeCounter == 0 && !_uppercaseTraced)
            {
                yield return _coroutineService.WaitForSeconds(0.3f);
                PlaySound("narr_drag_the_blurt_to_the_star");
            }

            InactivityService.RestartTimer();
            yield return Timing.WaitForOneFrame;
        }

        public IEnumerator<float> PlayTraceOverTheTracks()
        {
            InactivityService.RestartTimer();

            // Prompts only for the first stroke of the uppercase textured pass.
            if (StrokeCounter == 0 && !_uppercaseTraced && CurrentTraceState == TraceStates.TraceTexture)
            {
                yield return _coroutineService.WaitForSeconds(0.3f);
                PlaySound("narr_trace_over_the_tracks");
            }

            InactivityService.RestartTimer();
            yield return Timing.WaitForOneFrame;
        }

        /// <summary>
        /// Runs after the animal painting: plays the reveal sounds and hero animation, swaps the
        /// uppercase letter to its solid animal colour, hides both painters, logs the free_round
        /// end and starts the lowercase pass.
        /// </summary>
        private IEnumerator<float> FinishAnimalTrace()
        {
            InactivityService.RestartTimer();
            var revealSFX = PlaySound("sfx_hero_animal_reveal");

            while (revealSFX.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(0.4f);

            var alligator = PlaySound("narr_animal_" + _currentPointerPainter.LetterAnimal);

            while (alligator.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(0.2f);

            PlaySound("SFX_HeroAnimal_" + _currentPointerPainter.Letter.ToUpper());
            UppercaseReactAnimator.SetTrigger("React");
            _currentPointerPainter.PlayHeroAnimalAnimation();
            InactivityService.RestartTimer();
            yield return _coroutineService.WaitForSeconds(3.5f);
            InactivityService.RestartTimer();

            PlayColorPatternParticles();
            _uppercasePainter.SwapToSolidAnimalColor();
            yield return _coroutineService.WaitForSeconds(1.5f);

            InactivityService.RestartTimer();
            var letterA = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

            while (letterA.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(1.3f);
            _animalPainter.FadeOut(false);
            yield return _coroutineService.WaitForSeconds(1.2f);

            _animalPainter.gameObject.SetActive(false);
            _uppercasePainter.gameObject.SetActive(false);
            
            InactivityService.RestartTimer();
            // SetAttempts is fixed at 0 for the free round, while success and scaffolding still
            // read the blurt mover's counts.
            var roundEventEnd = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000),
                _blurtMover.InvalidAttempts < 3 ? 1 : 0, "free_round", Guid.NewGuid().ToString(), 0);
            roundEventEnd.SetAttempts(0);
            roundEventEnd.SetUsedScaffolding(_blurtMover.TotalAttempts > 3);
            roundEventEnd.AddField("subject", CurrentPointerPainter.LetterAnimal);
            _learningAnalyticsService.AddAnalyticsEvent(roundEventEnd);

            InactivityService.RestartTimer();
            _coroutineService.Run(SetupLowercaseTrace());
        }

        /// <summary>
        /// Returns to TraceSolid with the lowercase painter current and StrokeCounter 0, so
        /// HandleNextStep runs the solid and textured passes again for it.
        /// </summary>
        private IEnumerator<float> SetupLowercaseTrace()
        {
            // Runs before the painter switch, so it turns off pawprints on the animal painter.
            CurrentPointerPainter.PawprintsEnabled = false;

            InactivityService.RestartTimer();
            CurrentTraceState = TraceStates.TraceSolid;
            _currentPointerPainter = _lowercasePainter;
            _blurtMover.CurrentPointerPainter = _currentPointerPainter;

            StrokeCounter = 0;

            _lowercasePainter.FadeOut(true);
            _lowercasePainter.gameObject.SetActive(true);
            _lowercasePainter.FadeIn();
            PlayLetterAppearParticles();
            yield return _coroutineService.WaitForSeconds(1.3f);
            _roundStartTime = Time.time;
            RoundCounter = 1;
            var roundStartEvent =
                new RoundStartEvent("gameplay_round", Guid.NewGuid().ToString(), 1);
            roundStartEvent.SetTargetValue(CurrentPointerPainter.StrokesRequired);
            roundStartEvent.AddField("subject", CurrentPointerPainter.Letter);
            _learningAnalyticsService.AddAnalyticsEvent(roundStartEvent);

            yield return _coroutineService.WaitForSeconds(0.5f);
            var lowercaseLetter = PlaySound("narr_letter_lowercase_" + _currentPointerPainter.Letter);

            while (lowercaseLetter.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            InactivityService.RestartTimer();
            yield return _coroutineService.WaitForSeconds(1f);
            CurrentPointerPainter.SetupStroke();
        }

        /// <summary>
        /// Final sequence: pauses the inactivity timer, logs the round end, turns off painting on
        /// all painters, lays out uppercase, lowercase and animal at the complete points, and shows
        /// and names each in turn before the outro and the win.
        /// </summary>
        private IEnumerator<float> ActivityCompleteSequence()
        {
            InactivityService.PauseTimer(true);
            var roundEventEnd = new RoundEndEvent((long)((Time.time - _roundStartTime) * 1000),
                _blurtMover.InvalidAttempts < 3 ? 1 : 0, "gameplay_round", Guid.NewGuid().ToString(), 1);
            roundEventEnd.SetAttempts(_blurtMover.TotalAttempts);
            roundEventEnd.SetUsedScaffolding(_blurtMover.InvalidAttempts > 0);
            roundEventEnd.AddField("subject", CurrentPointerPainter.Letter);
            _learningAnalyticsService.AddAnalyticsEvent(roundEventEnd);


            _uppercasePainter.SetPaintingEnabled(false);
            _lowercasePainter.SetPaintingEnabled(false);
            _animalPainter.SetPaintingEnabled(false);

            _uppercasePainter.SwapToSolidAnimalColor();
            _lowercasePainter.SwapToSolidAnimalColor();
            _uppercasePainter.FadeOut(false);

            yield return _coroutineService.WaitForSeconds(1);

            var youDidIt = PlaySound("narr_you_did_it");

            while (youDidIt.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            // Zero-duration fades take the item faders to full alpha at once, before the painters
            // are moved.
            UppercaseFader.material.DOFade(1f, "_Color", 0f);
            LowercaseFader.material.DOFade(1f, "_Color", 0f);
            AnimalFader.material.DOFade(1f, "_Color", 0f);

            _uppercasePainter.gameObject.transform.SetParent(_leftCompleteAttachPoint, false);
            // A zero LetterScaleOffset gives unit scale for the letters but keeps the animal's
            // current scale.
            _uppercasePainter.gameObject.transform.localScale = _uppercasePainter.LetterScaleOffset == Vector3.zero
                ? new Vector3(1, 1, 1)
                : _uppercasePainter.LetterScaleOffset;
            _lowercasePainter.gameObject.transform.SetParent(_centeredCompleteAttachPoint, false);
            // z is forced to 0; only x and y come from LetterOffsetActivityComplete.
            _lowercasePainter.gameObject.transform.localPosition = new Vector3(
                _lowercasePainter.LetterOffsetActivityComplete.x,
                _lowercasePainter.LetterOffsetActivityComplete.y, 0);
            _lowercasePainter.gameObject.transform.localScale = _lowercasePainter.LetterScaleOffset == Vector3.zero
                ? new Vector3(1, 1, 1)
                : _lowercasePainter.LetterScaleOffset;
            _animalPainter.gameObject.transform.SetParent(_rightCompleteAttachPoint, false);
            _animalPainter.gameObject.transform.localPosition = _animalPainter.LetterOffsetActivityComplete;
            _animalPainter.gameObject.transform.localScale = _animalPainter.LetterScaleOffset == Vector3.zero
                ? _animalPainter.gameObject.transform.localScale
                : _animalPainter.LetterScaleOffset;
            _uppercasePainter.gameObject.SetActive(true);
            _animalPainter.gameObject.SetActive(true);

            Fader.material.DOFade(0f, "_Color", 0f);
            UppercaseFader.material.DOFade(0f, "_Color", 1f);

            // Makes the uppercase painter current, so the next narration names its letter; the
            // lowercase call below does the same, and the lowercase painter stays current for the
            // animal name.
            PlayLetterAppearParticles(_uppercasePainter);
            yield return _coroutineService.WaitForSeconds(1.5f);

            var uppercase = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

            while (uppercase.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(0.2f);
            LowercaseFader.material.DOFade(0f, "_Color", 1f);

            PlayLetterAppearParticles(_lowercasePainter);
            yield return _coroutineService.WaitForSeconds(1.5f);

            var lowercase = PlaySound("narr_letter_" + _currentPointerPainter.Letter);

            while (lowercase.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(0.2f);
            AnimalFader.material.DOFade(0f, "_Color", 1f);
            yield return _coroutineService.WaitForSeconds(1f);

            var animal = PlaySound("narr_animal_" + _currentPointerPainter.LetterAnimal);

            while (animal.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(0.3f);
            _animalPainter.PlayHeroAnimalAnimation();

            var heroSFX = PlaySound("SFX_HeroAnimal_" + _currentPointerPainter.Letter.ToUpper());

            while (heroSFX.State != PromiseState.Resolved)
            {
                yield return Timing.WaitForOneFrame;
            }

            yield return _coroutineService.WaitForSeconds(2f);

            // Waits for the outro's Finished tag before logging the win and ending the game.
            yield return _coroutineService.WaitUntilDone(_coroutineService.Run(PlayOutro()));

            _learningAnalyticsService.LogEndActivity(GameEndType.Win,
                1);

            MainGameplayController.GameEnd(new GameEndedEventArgs(GameEndType.Win));

            Debug.Log("Game ends here.");
        }

        /// <summary>
        /// Replaces the injected audio service that PlaySound uses.
        /// </summary>
        public void SetupAudio(GameAudioService audioService)
        {
            GameAudioService = audioService;
        }

        /// <summary>
        /// Builds a path that starts at the blurt and passes through the current stroke's path
        /// points, all at the blurt's z plus 1, then tweens the arrow along it for 2.3 s, twice.
        /// </summary>
        public void BeginArrowTrace()
        {
            Debug.Log("Beginning arrow trace");
            ArrowIsTracing = true;
            var pathsToFollow = new List<Vector3>();
            pathsToFollow.Add(new Vector3(_blurtMover.transform.position.x, _blurtMover.transform.position.y,
                _blurtMover.transform.position.z + 1));
            foreach (var tracker in CurrentPointerPainter.CurrentPathPoints)
            {
                var point = new Vector3(tracker.transform.position.x, tracker.transform.position.y,
                    _blurtMover.transform.position.z + 1);
                pathsToFollow.Add(point);
            }

            // For "q" and "o", checked on the uppercase painter, the last point is dropped when
            // more than one exists. Example: the blurt plus 2 tracker points gives 3 points,
            // trimmed to 2.
            if (_uppercasePainter.Letter == "q" || _uppercasePainter.Letter == "o")
            {
                if (pathsToFollow.Count > 1)
                {
                    pathsToFollow.RemoveAt(pathsToFollow.Count - 1);
                }
            }

            _arrowGO.transform.position = pathsToFollow[0];
            _arrowGO.SetActive(true);
            // More than two points use a Catmull-Rom curve, otherwise straight segments; the
            // trimmed example above runs straight, while the blurt plus 3 trackers curves.
            var pathType = pathsToFollow.Count > 2 ? PathType.CatmullRom : PathType.Linear;
            // SetLookAt keeps the arrow facing along the path; after both loops OnComplete calls
            // ResetArrowTrace.
            ArrowTween = _arrowGO.transform.DOPath(pathsToFollow.ToArray(), 2.3f, pathType).SetLookAt(0.01f, Vector3.forward, Vector3.up)
                .SetLoops(2).OnComplete(ResetArrowTrace);
        }

        /// <summary>
        /// Kill(false) stops the tween without completing it, so OnComplete does not call back in.
        /// ArrowIsTracing is cleared whenever a tween handle exists, whether it is active or not.
        /// </summary>
        public void ResetArrowTrace()
        {
            if (ArrowTween != null)
            {
                if (ArrowTween.IsActive())
                {
                    ArrowTween.Kill(false);
                    _arrowGO.SetActive(false);
                }

                ArrowIsTracing = false;
            }
        }

        /// <summary>
        /// Exceptions from the audio service are logged and returned as a failed promise instead of
        /// escaping into the calling coroutine.
        /// </summary>
        protected IPromise PlaySound(string soundToPlay, bool fromInactivity = false, bool useStoredTime = false)
        {
            try
            {
                return GameAudioService.Play(soundToPlay);
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                return Promise.Failed(e);
            }
        }
    }
}
