/*
 * Shows a syllable token and changes how it looks when touched. PlayGleam sweeps a second
 * renderer's texture upward as a short highlight. SetTapped moves the main texture vertically
 * between a resting look and a tapped look. The listener methods attach pointer callbacks through
 * a ClickView component, which is added the first time it is needed. The Animator is exposed
 * through Anim, and Awake takes it from the same object when none was assigned in the inspector.
 */
using System;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.Reading.TilesService;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic;
using CYDAVIK.WordLayouts.TileComponents;
using CYDAVIK.WordLayouts.Utilities;
using CYDAVIK.WordLayouts.Widgets.WordBuilder;
using CYDAVIK.Reading.TokensService.Data;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Newtonsoft.Json;
using Zenject;
using TokenData = CYDAVIK.Reading.TilesService.Data.TileMaterialColor;
using UnityEngine;
using CYDAVIK.AnimatedCharacters;
using CYDAVIK.WordLayouts.Primitives;
using CYDAVIK.WordLayouts.TileComponents.Anchors;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{ 
    public class CVToken : MonoBehaviour
    {
        /// <summary>
        /// Gleam texture offset at the start of a sweep. The end offset below is one full texture
        /// height further on Y (0.43 to 1.43), so one sweep passes the highlight across the token
        /// once.
        /// </summary>
        private Vector2  _startGleamOffset = new Vector2(0, 0.43f);
        
        private Vector2  _endGleamOffset = new Vector2(0, 1.43f);
        
        [SerializeField] 
        private Renderer _tokenRenderer;
        
        [SerializeField] 
        private Renderer _gleamRenderer;
        
        [SerializeField] 
        private Animator _animator;

        /// <summary>
        /// These are the two Y offsets that SetTapped switches between: 1 when the token is not
        /// tapped and 1.5 when it is tapped.
        /// </summary>
        private float _baseYOffset = 1f;
        private float _tappedYOffset = 1.5f;

        /// <summary>
        /// Set from outside this class; nothing in this class reads it.
        /// </summary>
        public SyllableType Type;

        public Animator Anim => _animator;
        
        private void Awake()
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Resets the gleam to its start offset so each call sweeps from the same place. It then
        /// starts a DOTween offset tween over playLengthSeconds and returns without waiting for the
        /// tween to finish.
        /// </summary>
        public void PlayGleam( float playLengthSeconds = 0.5f)
        {
                _gleamRenderer.material.mainTextureOffset = _startGleamOffset;
                _gleamRenderer.material.DOOffset(_endGleamOffset, playLengthSeconds);
            
        }

        /// <summary>
        /// Reuses the ClickView already on this object, or adds one and gives it a new enter-event
        /// list. It then appends the callback, so repeated calls stack listeners instead of
        /// replacing them. Nothing happens while the object is inactive.
        /// </summary>
        public void AddPointerEnterListener(UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            if (gameObject.activeSelf)
            {
                var clickView = gameObject.GetComponent<ClickView>();
                if (clickView == null)
                {
                    clickView = gameObject.AddComponent<ClickView>();
                    clickView.onPointerEnterEvent = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
                }

                clickView.onPointerEnterEvent.AddListener(call);
            }
        }

        /// <summary>
        /// Follows the same steps as AddPointerEnterListener, but for the pointer-down event list.
        /// </summary>
        public void AddPointerDownListener(UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            if (gameObject.activeSelf)
            {
                var clickView = gameObject.GetComponent<ClickView>();
                if (clickView == null)
                {
                    clickView = gameObject.AddComponent<ClickView>();
                    clickView.onPointerDownEvent = new UnityEngine.EventSystems.EventTrigger.TriggerEvent();
                }

                clickView.onPointerDownEvent.AddListener(call);
            }
        }

        /// <summary>
        /// Clears every listener on the enter, down and up events together; a single callback
        /// cannot be removed here. Does nothing if the object is inactive or has no ClickView.
        /// </summary>
        public void RemoveClickListeners()
        {
            if (gameObject.activeSelf)
            {
                var clickView = gameObject.GetComponent<ClickView>();

                if (clickView != null)
                {
                    clickView.onPointerEnterEvent.RemoveAllListeners();
                    clickView.onPointerDownEvent.RemoveAllListeners();
                    clickView.onPointerUpEvent.RemoveAllListeners();
                }
            }
        }

        /// <summary>
        /// Keeps the current X offset and changes only Y, so tapping never shifts the texture
        /// sideways.
        /// </summary>
        public void SetTapped(bool tapped)
        {
            _tokenRenderer.material.mainTextureOffset = new Vector2(_tokenRenderer.material.mainTextureOffset.x, tapped ? _tappedYOffset : _baseYOffset);
        }
    }
}
