/*
 * Drives a loading overlay with two variants: a normal screen with a robot, a tappable pop-up,
 * cycling ellipses and a creeping progress bar, and a pretest screen with a coloured backdrop, a
 * draggable wiggling icon and pulsing dots. ShowScreen picks the variant from whether a pretest
 * CID is given and remembers the choice in _isPretestLoadingScreen, so hiding undoes the same
 * variant. Per-frame effects run as coroutines on the injected coroutine service and are stopped
 * by handle. Some are stopped in the toggle methods and the rest in the completion callback of
 * ShowTransition, which sweeps a set of lines across the screen and deactivates the root once a
 * sweep out ends. OnReady must run first, since it caches transforms and default positions and
 * wires the draggable handlers.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Ui.Draggables;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.SpruceMVC.Core;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.LoadingScreen
{
    public partial class LoadingScreenController : Controller<ILoadingScreenView>, ILoadingScreenController
    {
        [Inject] private ICoroutineService _coroutineService;
        [Inject] private IDraggableFactory _draggableFactory;

        private ICoroutineHandle _ellipsesHandle;
        /// <summary>
        /// Holds four variants of the loading text with zero to three trailing dots; SetText
        /// rebuilds it and Ellipses cycles through it.
        /// </summary>
        private string[] _loadingTextArray;

        /// <summary>
        /// True between a show and the matching hide; ShowScreen uses it to ignore a repeated show
        /// or hide.
        /// </summary>
        private bool _isActive;

        /// <summary>
        /// Found on the view's SolidColorScreens in OnReady; maps a pretest CID to its backdrop
        /// object and icon colour.
        /// </summary>
        private LoadingScreenSingleColorIndexManager _loadingScreenSingleColorIndexManager;

        #region ProgressBar
        
        // countdown stuff
        private float _progressTargetBarValue;
        private IDraggableController _progressBarInteractable;

        /// <summary>
        /// Handle to UpdateProgressBarFill, killed when ShowTransition finishes a sweep out.
        /// </summary>
        private ICoroutineHandle _progressBarHandle;

        private RectTransform _progressBarRectTransform;
        /// <summary>
        /// Captured in OnReady so each normal show can put the bar back where the prefab placed it.
        /// </summary>
        private Vector3 _defaultProgressBarPosition;

        /// <summary>
        /// Extra fill beyond the current step's value that the bar creeps toward over
        /// _progressMaxStepTime while waiting for the next step.
        /// </summary>
        private float _nextStepAmount;

        /// <summary>
        /// Seconds since the last SetProgressBar call; reset there and advanced each frame by
        /// UpdateProgressBarFill.
        /// </summary>
        private float _progressBarStepTime;
        /// <summary>
        /// Seconds for the creep to reach the full _nextStepAmount; after that the bar's goal stops
        /// rising until the next step.
        /// </summary>
        private const float _progressMaxStepTime = 7f;
        
        #endregion
        
        #region FadingStuff
        // fading stuff
        private ICoroutineHandle _draggableBarHandle;
        /// <summary>
        /// Smoothed tilt of the dragged pretest icon; only its z component is used.
        /// </summary>
        private Vector3 _draggableRotation;
        /// <summary>
        /// Pointer position in the icon parent's local space, written by OnPretestIconDrag and
        /// followed by UpdateDraggable.
        /// </summary>
        private Vector2 _draggableTargetPos;
        /// <summary>
        /// Distance from the icon's position to where the pointer went down, so the icon keeps its
        /// grab point instead of jumping to the pointer.
        /// </summary>
        private Vector2 _draggableDragOffset;
        private ICoroutineHandle _blurtWiggleHandle;
        #endregion
        
        /// <summary>
        /// Blurt taps count only while this is true: SpawnBlurt sets it, and each counted tap
        /// clears it until the pop-close finishes.
        /// </summary>
        private bool _canTapBlurt = false;
        /// <summary>
        /// Runs 1 to 5 across blurt taps to choose the sound; reset to 0 after the fifth.
        /// </summary>
        private int _blurtTapCount = 0;
        /// <summary>
        /// Robot taps so far; OnRobotAnimatorTap spawns the blurt when it equals 5.
        /// </summary>
        private int _bitsyTapCount = 0;

        /// <summary>
        /// Records which variant the current show used, so the hide path calls the matching toggle.
        /// </summary>
        private bool _isPretestLoadingScreen = false;

        #region PretestLoadingScreenStuff
        // pretest icon
        private UnityEngine.UI.RawImage _pretestSolidColor;
        /// <summary>
        /// Captured in OnReady; each pretest show puts the icon back here and aims the drag target
        /// at it.
        /// </summary>
        private Vector3 _defaultPresetIconPosition;
        private IDraggableController _pretestIconInteractable;
        /// <summary>
        /// Handle to the Wiggle coroutine on the icon's parent, killed when the pretest screen
        /// hides.
        /// </summary>
        private ICoroutineHandle _wiggleHandle;
        #endregion
        
        /// <summary>
        /// Looping scale tweens on the pretest dots; they never end on their own, so the hide path
        /// kills each one and clears the list before the next show adds new ones.
        /// </summary>
        private List<DG.Tweening.Tweener> _pretestDotsTweens = new List<DG.Tweening.Tweener>();

        #region Trig
        // trig stuff
        private Action _cancelButtonSelected;

        public Action CancelButtonSelected
        {
            get { return _cancelButtonSelected;}
            set { _cancelButtonSelected = value; }
        }

        /// <summary>
        /// Wires the view once it exists: default text, cancel listener, cached components and
        /// positions, and draggable handlers for the pretest icon, the robot and the blurt.
        /// </summary>
        public override void OnReady()
        {
            base.OnReady();

            // Also fills _loadingTextArray, so Ellipses has text to cycle even if no caller sets
            // its own.
            SetText("Loading");

            _isActive = false;
            View.CancelButton.onClick.AddListener(OnCancelHit);

            _loadingScreenSingleColorIndexManager = View.SolidColorScreens.GetComponent<LoadingScreenSingleColorIndexManager>();

            _progressBarRectTransform = View.ProgressBar.GetComponent<RectTransform>();
            _defaultProgressBarPosition = _progressBarRectTransform.localPosition;

            _defaultPresetIconPosition = View.PretestLoadingIcon.rectTransform.localPosition;
            _pretestIconInteractable = _draggableFactory.CreateDefault(View.PretestLoadingIcon.gameObject);
            _pretestIconInteractable.Dragged += OnPretestIconDrag;

            // The robot's draggable is not kept; only its Dragged handler matters.
            _draggableFactory.CreateDefault(View.RobotAnimator.gameObject).Dragged += OnRobotAnimatorTap;

            // The blurt starts at zero scale with tapping off, so it stays hidden until SpawnBlurt
            // runs.
            View.Blurt.transform.localScale = Vector3.zero;
            _canTapBlurt = false;
            _draggableFactory.CreateDefault(View.Blurt.gameObject).Dragged += OnBlurtTap;

            View.PretestScreenObject.SetActive(false);
        }

        private void OnBlurtTap( object sender, DraggableEventArgs args )
        {
            // Only pointer-down events count, and only while the blurt is showing and not already
            // closing.
            if ( _canTapBlurt && args.DragType == DraggableEventArgs.EventType.Down )
            {
                _blurtTapCount++;

                if ( _blurtTapCount == 1 )
                {
                    View.TapBlurt1SFX.Play();
                } 
                else if ( _blurtTapCount == 2 )
                {
                    View.TapBlurt2SFX.Play();
                } 
                else if ( _blurtTapCount == 3 )
                {
                    View.TapBlurt3SFX.Play();
                } 
                else if ( _blurtTapCount == 4 )
                {
                    View.TapBlurt4SFX.Play();
                } 
                else if ( _blurtTapCount == 5 )
                {
                    View.CelebrateSFX.Play();
                    // The fifth tap plays the celebration and restarts the sequence, so the next
                    // tap plays the first sound again.
                    _blurtTapCount = 0;
                }

                // Blocks further taps until the pop-close resolves, so one blurt is counted once.
                _canTapBlurt = false;

                // Once it has closed, a fresh blurt appears at a new random spot with a new random
                // child shown.
                View.Blurt.PopClose( 1.2f, 0.23f ).Then( () =>
                    {
                        SpawnBlurt();
                    }
                );

            }
        }

        /// <summary>
        /// Shows exactly one of the blurt's first four children, places the blurt at a random spot
        /// and pops it open; the optional delay is passed on to PopOpen.
        /// </summary>
        private void SpawnBlurt( float delay = 0f )
        {
            _canTapBlurt = true;
            // Range with integer bounds excludes the maximum, so the index is 0 to 3, matching the
            // four children toggled below.
            var randomIndex = UnityEngine.Random.Range( 0, 4 );
            for ( var i = 0; i < 4; i++ )
            {
                View.Blurt.GetChild( i ).gameObject.SetActive( randomIndex == i );
            }

            // Offsets span 18% to 43% of the grandparent's size on each axis, each with its own
            // random sign. For a 1000 by 600 area, x lands 180 to 430 either side of zero and y
            // lands 108 to 258 either side.
            var minPosXY = View.Blurt.parent.parent.GetComponent<RectTransform>().sizeDelta * 0.18f;
            var maxPosXY = View.Blurt.parent.parent.GetComponent<RectTransform>().sizeDelta * 0.43f;
            
            var randomPos = Vector3.zero;
            randomPos.x = UnityEngine.Random.Range( minPosXY.x, maxPosXY.x ) * ( UnityEngine.Random.Range( 0, 2 ) == 1 ? 1 : -1 );
            randomPos.y = UnityEngine.Random.Range( minPosXY.y, maxPosXY.y ) * ( UnityEngine.Random.Range( 0, 2 ) == 1 ? 1 : -1 );
            View.Blurt.transform.localPosition = randomPos;
            
            View.Blurt.PopOpen( Vector3.one, 1.3f, 0.25f, delay );
        }
        
        /// <summary>
        /// Rocks the blurt back and forth until its handle is killed.
        /// </summary>
        private IEnumerator<float> WiggleBlurt()
        {
            var timer = 0f;
            var localRotation = View.Blurt.transform.localRotation.eulerAngles;
            var zRotation = View.Blurt.transform.localRotation.eulerAngles;

            while ( true )
            {
                timer += Time.deltaTime;
                // PingPong(3t + 0.5, 1) starts at 0.5, so the angle starts at 0; it then swings
                // between +5 and -5 degrees, taking two thirds of a second per full swing.
                localRotation.z = ( 0.5f - Mathf.PingPong( timer * 3 + 0.5f, 1 ) ) * 2 * 5;
                // Skips the write if the view or blurt is gone while the coroutine still runs.
                if ( View != null && View.Blurt != null )
                {
                    View.Blurt.transform.localRotation = Quaternion.Euler( localRotation );
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Every pointer-down pops the robot. The fifth press plays the celebration and spawns the
        /// blurt, and any other press plays one of two tap sounds at random.
        /// </summary>
        private void OnRobotAnimatorTap( object sender, DraggableEventArgs args )
        {
            if ( args.DragType == DraggableEventArgs.EventType.Down )
            {
                View.RobotAnimator.gameObject.PopOpen( Vector3.one * 1.3f, 1.3f, 0.25f);
                _bitsyTapCount++;
                // Only the fifth tap matches; later taps fall through to the random sound because
                // the count keeps rising.
                if ( _bitsyTapCount == 5 )
                {
                    View.CelebrateSFX.Play();
                    SpawnBlurt();
                  
                }
                else if ( UnityEngine.Random.Range(0, 2) == 1 )
                {
                    View.TapBitsy1SFX.Play();
                } else
                {
                    View.TapBitsy2SFX.Play();
                }
            }
        }

        /// <summary>
        /// Converts every drag event into the icon parent's local space; UpdateDraggable does the
        /// actual movement.
        /// </summary>
        private void OnPretestIconDrag( object sender, DraggableEventArgs args )
        {
            _draggableTargetPos = View.PretestLoadingIcon.rectTransform.parent.InverseTransformPoint( args.DragPosition );
            
            if ( args.DragType == DraggableEventArgs.EventType.Down )
            {
                // For example, pressing at (110, 40) on an icon at (100, 50) gives an offset of
                // (10, -10), so the icon's target stays at (100, 50) until the pointer moves.
                _draggableDragOffset = _draggableTargetPos - new Vector2( View.PretestLoadingIcon.rectTransform.localPosition.x, View.PretestLoadingIcon.rectTransform.localPosition.y );
                View.PretestLoadingIcon.PopOpen();
                if ( UnityEngine.Random.Range(0, 2) == 1 )
                {
                    View.TapBitsy1SFX.Play();
                } else
                {
                    View.TapBitsy2SFX.Play();
                }
            }
        }

        /// <summary>
        /// Invokes the current cancel callback, if any, when the cancel button is clicked.
        /// </summary>
        private void OnCancelHit()
        {
            if ( CancelButtonSelected != null )
            {
                CancelButtonSelected();
            }
        }

        public void SetBackground( Sprite backgroundImage )
        {
            View.ImageBackground.sprite = backgroundImage;
        }

        /// <summary>
        /// For "Loading" this yields "Loading", "Loading.", "Loading.." and "Loading...", and shows
        /// the plain text at once.
        /// </summary>
        public void SetText( string loadingString )
        {
            View.Text.text = loadingString;
            _loadingTextArray = new string[4];
            for ( int i = 0; i < 4; i++ )
            {
                _loadingTextArray[i] = loadingString + new string( '.', i );
            }
        }

        /// <summary>
        /// The handle is stored so ToggleNormalLoadingScreen can kill the loop on hide.
        /// </summary>
        public void RepeatEllipses()
        {
            _ellipsesHandle = _coroutineService.RunCoroutine( Ellipses() );
        }

        /// <summary>
        /// After one initial yield it shows entries 1, 2, 3, 0, 1 and so on, one every quarter
        /// second: one, two, three dots, then none. It runs until its handle is killed.
        /// </summary>
        public IEnumerator<float> Ellipses()
        {
            yield return 0f;
            int ellipseIndex = 0;

            while ( true )
            {
                if ( ellipseIndex == 3 )
                {
                    ellipseIndex = 0;
                }
                else
                {
                    ellipseIndex++;
                }

                View.Text.text = _loadingTextArray[ellipseIndex];
                yield return _coroutineService.WaitForSeconds( 0.25f );
            }
        }

        /// <summary>
        /// On show, a non-null cancelCallback shows the cancel button and stores the callback,
        /// while a null one hides the button. A show or hide that repeats the current state
        /// resolves at once without touching the screens. Otherwise the promise resolves
        /// immediately on show and after the sweep-out transition on hide.
        /// </summary>
        public IPromise ShowScreen( bool toShow, Action cancelCallback, string pretestCID )
        {
            if ( toShow )
            {
                if ( cancelCallback != null )
                {
                    CancelButtonVisible = true;
                    CancelButtonSelected = cancelCallback;
                }
                else
                {
                    View.CancelButton.gameObject.SetActive( false );
                }

                if ( _isActive )
                {
                    // Already showing: the cancel setup above still applies, but the variant
                    // chosen by the earlier show is kept.
                    return Promise.Resolved();
                }
                else
                {
                    _isActive = true;
                    View.LoadingScreenPrefab.SetActive( true );

                    _isPretestLoadingScreen = string.IsNullOrEmpty( pretestCID ) == false; // when CID exists, this is a pretest loading screen


                    if ( _isPretestLoadingScreen )
                    {
                        return TogglePretestLoadingScreen( true, pretestCID );
                    } else
                    {
                        return ToggleNormalLoadingScreen( true );
                    }
                }
            }
            else
            {

                // Hiding always removes the cancel button and callback, even when the screen was
                // already hidden.
                CancelButtonVisible = false;
                CancelButtonSelected = null;

                if ( !_isActive )
                {
                    return Promise.Resolved();
                }
                else
                {
                    _isActive = false;

                    // The variant is the one chosen at show time, so the right loops and tweens
                    // are stopped.
                    if ( _isPretestLoadingScreen )
                    {
                        
                        return TogglePretestLoadingScreen( false, "" );
                    } else
                    {
                        
                        return ToggleNormalLoadingScreen( false );
                    }
                }
            }
        }

        /// <summary>
        /// Shows the robot screen with its creeping progress bar and ellipses; hiding wipes the
        /// screen out, which also stops its frame loops.
        /// </summary>
        private IPromise ToggleNormalLoadingScreen( bool toShow )
        {
            if ( toShow )
            {
                View.ScreenObject.SetActive( true );
                View.PretestScreenObject.SetActive( false );
                // Resets the bar's position and value. SetProgressBar(0, 1) then sets the goal to
                // 0 with a creep of 0.9, so the bar starts crawling forward at once.
                _progressBarRectTransform.localPosition = _defaultProgressBarPosition;
                View.ProgressBar.value = 0f;
                SetProgressBar( 0, 1 );
                // These three loops run until killed: the fill loop and blurt wiggle at the end of
                // ShowTransition, and the ellipses on hide.
                _progressBarHandle = _coroutineService.RunCoroutine( UpdateProgressBarFill() );
                _blurtWiggleHandle = _coroutineService.RunCoroutine( WiggleBlurt() );
                RepeatEllipses();
                return Promise.Resolved();
            }

            // Only the ellipses stop here; the fill loop and wiggle keep running until the sweep
            // out completes and its callback kills them.
            _coroutineService.KillCoroutines( _ellipsesHandle );
            return ShowTransition( false );
        }

        /// <summary>
        /// Shows the pretest's solid colour screen for the CID with a draggable, wiggling icon of
        /// the CID's colour and bouncing dots.
        /// </summary>
        private IPromise TogglePretestLoadingScreen( bool toShow, string pretestCID )
        {
            if ( toShow )
            {
                View.ScreenObject.SetActive( false );
                View.PretestScreenObject.SetActive( true );
                // Every backdrop is turned off first, so only the one for this CID is visible.
                foreach ( var screen in View.SolidColorScreensList )
                {
                    screen.SetActive( false );
                }

                var solidColorScreen = _loadingScreenSingleColorIndexManager.GetIndexOfCID( pretestCID );
                // An unknown CID yields null, plus an error log from the manager, and leaves every
                // backdrop off.
                if ( solidColorScreen != null )
                {
                    solidColorScreen.SetActive( true );
                    _pretestSolidColor = solidColorScreen.GetComponent<UnityEngine.UI.RawImage>();
                }

                // The icon colour falls back to white when the CID has no entry.
                View.PretestLoadingIcon.color = _loadingScreenSingleColorIndexManager.GetColorOfCID( pretestCID );
                View.PretestLoadingIcon.rectTransform.localPosition = _defaultPresetIconPosition;
                // The target equals the reset position and the offset is zero, so UpdateDraggable
                // holds the icon still until it is dragged.
                _draggableTargetPos = _defaultPresetIconPosition;
                _draggableDragOffset = Vector2.zero;
                _draggableBarHandle = _coroutineService.RunCoroutine( UpdateDraggable( View.PretestLoadingIcon.rectTransform ) );
                _wiggleHandle = _coroutineService.RunCoroutine( Wiggle( View.PretestLoadingIconParent.GetComponent<RectTransform>() ) );

                for ( var i = 0; i < View.PretestDotsParent.childCount; i++ )
                {
                    // Each dot grows to 1.3 times its scale over 0.4 s and back, forever. Starts
                    // are staggered by 0.15 s per index, so with four dots the last begins 0.45 s
                    // after the first.
                    _pretestDotsTweens.Add( View.PretestDotsParent.GetChild( i ).DOScale( 1.3f, 0.4f ).SetDelay( i * 0.15f ).SetLoops( -1, DG.Tweening.LoopType.Yoyo ) );
                }
                return Promise.Resolved();
            }

            // The drag-follow loop is not killed here; ShowTransition's completion kills
            // _draggableBarHandle.
            _coroutineService.KillCoroutines( _wiggleHandle );
            foreach ( var tween in _pretestDotsTweens )
            {
                tween.Kill();
            }
            _pretestDotsTweens.Clear();
            return ShowTransition( false );
        }

        /// <summary>
        /// The same rocking as WiggleBlurt, but between +2 and -2 degrees, applied to the given
        /// transform until its handle is killed.
        /// </summary>
        private IEnumerator<float> Wiggle( RectTransform transform )
        {
            var timer = 0f;
            var localRotation = transform.transform.localRotation.eulerAngles;
            
            while ( true ) 
            {
                timer += Time.deltaTime;
                localRotation.z = ( 0.5f - Mathf.PingPong( timer * 3 + 0.5f, 1 ) ) * 2 * 2;
                transform.transform.localRotation = Quaternion.Euler( localRotation );
                yield return 0;
            }
        }

        /// <summary>
        /// Sweeps View.Lines across the screen: the centre line moves first, then pairs outward,
        /// each pair delayed 0.05 s more. With toFill true the lines move to x 0 and the transition
        /// image blocks input. With false they move to x 1920, the black overlay fades out, and at
        /// the end the lines hide, the remaining loops stop and the root deactivates.
        /// </summary>
        public IPromise ShowTransition( bool toFill )
        {
            View.LoadingScreenPrefab.SetActive( true );

            View.Transition.raycastTarget = toFill;
            foreach ( var line in View.Lines )
            {
                line.gameObject.SetActive( true );
            }


            var speed = 0.45f;
            var fillTarget = toFill ? 0f : 1920f;
            var additionalDelay = 0f;
            var half = Mathf.CeilToInt( View.Lines.Count / 2 );
            View.Lines[half].transform.DOLocalMoveX( fillTarget, speed ).SetEase( Ease.Linear );
            for ( var i = 1; i <= half; i++ )
            {
                // For 7 lines the last pair waits 0.15 s, so the whole sweep takes 0.45 + 0.15 =
                // 0.6 s.
                additionalDelay += 0.05f;
                View.Lines[half + i].transform.DOLocalMoveX( fillTarget, speed ).SetDelay( additionalDelay ).SetEase( Ease.Linear );
                View.Lines[half - i].transform.DOLocalMoveX( fillTarget, speed ).SetDelay( additionalDelay ).SetEase( Ease.Linear );
            }

            if ( !toFill )
            {
                // The overlay jumps to 80% black and fades to clear over 80% of the sweep time,
                // which is 0.48 s for 7 lines.
                View.BlackFade.color = new Color( 0, 0, 0, 0.8f );
                View.BlackFade.DOColor( new Color( 0, 0, 0, 0 ), ( speed + additionalDelay ) * 0.8f );
            }

            var promise = new Promise();

            // The extra 0.01 s lets the last tween finish before the promise resolves.
            _coroutineService.RunCoroutine( WaitForSeconds( promise, speed + additionalDelay + 0.01f ) );
            return promise.Then(
                () =>
                {
                    // Only the sweep out tears down; after a fill the lines stay covering the
                    // screen.
                    if ( !toFill )
                    {
                        foreach ( var line in View.Lines )
                        {
                            line.gameObject.SetActive( false );
                        }

                        _coroutineService.KillCoroutines( _progressBarHandle );
                        _coroutineService.KillCoroutines( _draggableBarHandle );
                        _coroutineService.KillCoroutines( _blurtWiggleHandle );
                        View.LoadingScreenPrefab.SetActive( false );
                        
                    }
                }
            );
        }

        public bool CancelButtonVisible
        {
            get
            {
                return View.CancelButton.gameObject.activeSelf;
            }
            set
            {
                View.CancelButton.gameObject.SetActive( value );
            }
        }

        #endregion

        #region ProgressBar

        /// <summary>
        /// Sets the bar's goal to step/max and how far past it the bar may creep before the next
        /// step. For step 2 of 5, the goal is 0.4 and the creep is clamp01(2.9 / 5) − 0.4 = 0.18,
        /// so the bar drifts toward 0.58 over 7 s.
        /// </summary>
        public void SetProgressBar( int step, int max )
        {
            // A max of 0 is treated as 1, so there is no division by zero.
            if ( max == 0 )
            {
                max = 1;
            }
            
            var percentage = Mathf.Clamp01( (float)step / max );

            _progressTargetBarValue = percentage;
            _nextStepAmount = Mathf.Clamp01( (float)( step + 0.9f ) / max ) - _progressTargetBarValue;
            _progressBarStepTime = 0f;
        }

        /// <summary>
        /// Each frame eases the bar toward the goal plus the growing creep, capped at 0.95 so it
        /// never looks finished early. Once the goal reaches 1, the bar tweens to full over 0.3 s
        /// and the loop ends. Later SetProgressBar calls then have no visible effect until the next
        /// normal show starts a new loop.
        /// </summary>
        private IEnumerator<float> UpdateProgressBarFill()
        {
            while ( true )
            {
                _progressBarStepTime += Time.deltaTime;
                float lerp = Mathf.Clamp01( _progressBarStepTime / _progressMaxStepTime );

                float preview = _nextStepAmount * lerp;

                if ( _progressTargetBarValue < 1 )
                {
                    // A lerp factor of deltaTime closes about 1.6% of the remaining gap per frame
                    // at 60 fps, so the bar glides rather than jumps.
                    View.ProgressBar.value = Mathf.Clamp( Mathf.Lerp( View.ProgressBar.value, _progressTargetBarValue + preview, 1f * Time.deltaTime ), 0f, 0.95f );
                }
                else
                {
                    View.ProgressBar.DOValue( 1f, 0.3f );
                    break;
                }

                yield return 0;
            }
        }

        /// <summary>
        /// Each frame moves the icon 15 × deltaTime of the way toward the pointer minus the grab
        /// offset, and tilts it by the horizontal gap.
        /// </summary>
        private IEnumerator<float> UpdateDraggable( RectTransform draggable )
        {
            while ( true )
            {
                var target = _draggableTargetPos - _draggableDragOffset;
                if ( draggable != null )
                {
                    // The tilt goal is one degree per 15 units of horizontal lag, capped at 10
                    // degrees; for example, 60 units of lag gives 4 degrees.
                    var rotZTarget = Mathf.Clamp( (target.x - draggable.transform.localPosition.x) / 15f, -10, 10 );
                    _draggableRotation.z = Mathf.Lerp( _draggableRotation.z, rotZTarget , 15f * Time.deltaTime );
                    // The tilt is negated, so when the target lies to the right the icon tilts
                    // clockwise.
                    draggable.transform.eulerAngles = -_draggableRotation;
                    draggable.transform.localPosition = Vector3.Lerp( draggable.transform.localPosition, target, 15f * Time.deltaTime );
                }

                yield return 0;
            }
        }

        #endregion

        /// <summary>
        /// Resolves the promise after the given delay; ShowTransition uses it to mark the end of a
        /// sweep.
        /// </summary>
        private IEnumerator<float> WaitForSeconds( IPromise promise, float time )
        {
            yield return _coroutineService.WaitForSeconds( time );
            promise.Resolve();
        }

        /// <summary>
        /// Reads and toggles the progress bar object's own active flag.
        /// </summary>
        public bool ProgressBarVisible
        {
            get
            {
                return View.ProgressBar.gameObject.activeSelf;
            }
            set
            {
                View.ProgressBar.gameObject.SetActive( value );
            }
        }
    }
}
