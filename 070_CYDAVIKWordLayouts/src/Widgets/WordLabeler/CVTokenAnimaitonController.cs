/*
 * Plays effects on a token. PlayGleam sweeps a renderer's texture offset from 0.43 to 1.43 on Y
 * with DOTween and then waits the same length, so callers can await the end of the sweep.
 * PlayWiggle and PlayIdle drive the Animator through a bool parameter. Awake falls back to the
 * Animator on the same object when none is assigned.
 */
using System;
using CYDAVIK.ApplicationFramework;
using CYDAVIK.TemplatesCommon.Services;
using CYDAVIK.TemplatesGameLogic;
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
using CYDAVIK.WordLayouts.Widgets.WordLabeler;

using UnityEngine.EventSystems;

namespace CYDAVIK.WordLayouts.Widgets.WordLabeler
{
    public class CVTokenAnimaitonController : MonoBehaviour
    {
        /// <summary>
        /// Names of the Animator parameters; only _gleam is read below.
        /// </summary>
        private const string _gleam = "Gleam";
        private const string _wiggle = "Gleam";
        private const string _idle = "Gleam";

        private Vector2  _startGleamOffset = new Vector2(0, 0.43f);
        private Vector2  _endGleamOffset = new Vector2(0, 1.43f);
        [SerializeField] 
        private Renderer _gleamObject;
        [SerializeField] 
        private Animator _animator;

        public Animator Anim => _animator;
        private void Awake()
        {
            if (_animator == null)
            {
                _animator = GetComponent<Animator>();
            }
        }

        /// <summary>
        /// The delay equals the tween length, so awaiting this method returns about when the sweep
        /// ends. The tween itself is not awaited.
        /// </summary>
        public async UniTask PlayGleam( float PlayLengthSeconds = 1f)
        {
            _gleamObject.material.mainTextureOffset = _startGleamOffset;
            _gleamObject.material.DOOffset(_endGleamOffset, PlayLengthSeconds);
            await UniTask.Delay(TimeSpan.FromSeconds(PlayLengthSeconds));
        }

        /// <summary>
        /// Sets the bool, waits PlayLengthSeconds, then calls PlayIdle without awaiting it.
        /// </summary>
        public async UniTask PlayWiggle(float PlayLengthSeconds = 1f)
        {
            _animator.SetBool(_gleam, true);
            await UniTask.Delay(TimeSpan.FromSeconds(PlayLengthSeconds));
            PlayIdle();
        }

        public async UniTask PlayIdle()
        {
            _animator.SetBool(_gleam, true);
        }
    }
    
}
