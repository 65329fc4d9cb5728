/*
 * Controls a 3D button that rides on a tray. Show and Hide slide the tray along local Z and squash
 * the button, and both return promises that callers can wait on. A tap plays a press squash and
 * then raises OnButtonTapped. Init must run before Enable, Show or Hide: it creates the clickable
 * once, takes the parent as the tray, then hides without sound and disables input. _isVisible,
 * which Show and Hide share, starts true, so that first Hide really animates.
 */
using CYDAVIK.KrakenIoc.Core.V1;
using CYDAVIK.Mastery.Reading.Shared.V1.Audio;
using CYDAVIK.Mastery.Reading.Shared.V1.WaitPromises;
using CYDAVIK.Mastery.Reading.TwirlyWords.Audio;
using CYDAVIK.Mastery.Reading.Ui.Clickables;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using DG.Tweening;
using System;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.TwirlyWords
{
	internal class RotateButton : MonoBehaviour
	{
		[Inject]
        private IClickableFactory _clickableFactory;
        [Inject]
        private IWaitPromiseService _waitPromiseService;
        [Inject]
        private IGameAudioService _audioManager;
        [Inject]
        private GameAudioData _gameAudioData;

        [SerializeField]
        private GameObject _tray;
        
        private IClickableController _clickable;
        private Tweener _buttonPressTween;
        /// <summary>
        /// Local Z positions of the tray when hidden and when shown.
        /// </summary>
        private float _hiddenZ = -0.08f;
        private float _visibleZ = -0.245f;
        private bool _isVisible = true;

        public event Action OnButtonTapped;

        public void Init()
        {
            if(_clickable == null)
            {
                _clickable = _clickableFactory.CreateDefault(gameObject);
                _clickable.ButtonDown += OnButtonDown;

                // The parent transform replaces the serialized _tray, so the button must sit
                // directly under the tray object.
                _tray = transform.parent.gameObject;
            }

            Hide(false);
            Enable(false);
        }

        /// <summary>
        /// Renderer.material gives each renderer its own material instance, so the new texture does
        /// not reach other objects that share the material.
        /// </summary>
        public void SetMaterialTexture(Texture carouselTexture)
        {
            GetComponent<MeshRenderer>().material.mainTexture = carouselTexture;
            _tray.GetComponent<MeshRenderer>().material.mainTexture = carouselTexture;
        }

        public void Enable(bool toEnable)
        {
            _clickable.IsEnabled = toEnable;
        }

        /// <summary>
        /// Resolves when the tray slide ends, before the squish finishes. The squish also brings
        /// the Y scale back to 1 from the 0.1 that Hide leaves. If the button is already visible,
        /// the promise resolves at once with no sound.
        /// </summary>
        public IPromise Show()
        {
            IPromise helpingHandPromise = new Promise();

            if (!_isVisible)
            {
                _audioManager.Play(_gameAudioData.SFXKeys.SfxButtonReveal);

                _tray.transform.DOLocalMoveZ(_visibleZ, 0.2f).SetEase(Ease.Linear).OnComplete
                (
                    ()=> 
                    {
                        /* Squish to simulate dropping onto the floor */
                        Sequence squishSquash = DOTween.Sequence();

                        squishSquash.Append(transform.DOScaleY(1.2f, 0.15f).SetEase(Ease.OutQuad));
                        
                        squishSquash.Append(transform.DOScaleY(1.0f, 0.15f).SetEase(Ease.OutQuad));

                        squishSquash.Play();

                        _isVisible = true;

                        helpingHandPromise.Resolve();
                    }
                );
            }
            else
            {
                helpingHandPromise.Resolve();
            }

            return helpingHandPromise;
        }

        public IPromise Hide(bool playSFX = true)
        {
            IPromise helpingHandPromise = new Promise();

            if (_isVisible)
            {
                if(playSFX)
                {
                    _audioManager.Play(_gameAudioData.SFXKeys.SfxButtonReveal);
                }

                // Cleared before the animation so a repeat Hide mid-animation does not start it
                // again; that call resolves at once.
                _isVisible = false;

                // The promise resolves once the button is flattened, while the tray is still
                // sliding away.
                transform.DOScaleY(0.1f, 0.1f).SetEase(Ease.Linear).OnComplete
                (
                    ()=> 
                    {
                        _tray.transform.DOLocalMoveZ(_hiddenZ, 0.2f).SetEase(Ease.InBack);
                        helpingHandPromise.Resolve();
                    }
                );
            }
            else
            {
                // Finish any tray slide still running; a Show that completes here is hidden again.
                _tray.transform.DOKill(true);
                if (_isVisible)
                {
                    return Hide(playSFX);
                }

                helpingHandPromise.Resolve();
            }

            return helpingHandPromise;
        }

        /// <summary>
        /// Taps are ignored when nobody listens or while the previous press tween is running, which
        /// takes 0.1 s down and 0.1 s back up over two yoyo loops. The event fires after 0.15 s,
        /// partway through the rebound. The listener check repeats because a subscriber may leave
        /// during the wait.
        /// </summary>
        public void OnButtonDown(object sender, ClickableEventArgs args)
        {
            if(OnButtonTapped != null)
            {
                if (_buttonPressTween == null || !_buttonPressTween.IsPlaying())
                {
                    _buttonPressTween = transform.DOScaleY(0.25f, 0.1f).SetLoops(2, DG.Tweening.LoopType.Yoyo).SetEase(Ease.OutQuad);
                    _waitPromiseService.Run(0.15f).Then
                    (
                        ()=>
                        {
                            if (OnButtonTapped != null)
                            {
                                OnButtonTapped();
                            }
                        }
                    );
                }
            }
        }
	}
}
