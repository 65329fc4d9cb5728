/*
 * Drives an audience tile's idle animation: while its Animator sits in a state tagged "Default",
 * it fires a random idle break every 6 to 8 seconds, and it starts an animated texture built from
 * JSON setup data. SetupServices must run after Awake, because it uses the Animator that Awake
 * fetched. It starts a watcher coroutine that checks the animation state each time it resumes and
 * tracks entering and leaving idle in _lastWasIdle. On entering idle it starts a self-renewing
 * chain of delayed breaks, and on leaving idle it kills that chain.
 */
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.JsonServices.V1.Interfaces;
using CYDAVIK.Mastery.Reading.Shared.V1.Blurts;
using CYDAVIK.Mastery.Reading.Shared.V1.Coroutines;
using CYDAVIK.Mastery.Reading.Shared.V1.Tiles;
using System.Collections.Generic;
using UnityEngine;

namespace CYDAVIK.Mastery.Reading.SentenceShow.Gameplay
{
    internal class AudienceTile : MonoBehaviour
    {
        Animator _animator;
        IGameCoroutineService _gameCoroutineService;
        ICoroutineHandle _idleBreakCoroutine;
        /// <summary>
        /// Holds the idle state from the watcher's previous pass, so it reacts only when the state
        /// changes, not on every pass.
        /// </summary>
        bool _lastWasIdle;
        ICoroutineHandle _idleBreakMainCoroutine;
        IAnimatedTextureFactory _animatedTextureFactory;
        IAnimatedTextureController _animatedTextureController;
        IJsonService _jsonService;
        [SerializeField]
        TextAsset _tileSetupDataJson;
        TileSetupData _tileSetupData;
        public Animator Animator
        {
            get
            {
                return _animator;
            }
        }

        internal TileSetupData SetupData
        {
            get
            {
                // Deserialized once and cached; _jsonService must be assigned before the first
                // read.
                if (_tileSetupData == null)
                {
                    _tileSetupData = _jsonService.Deserialize<TileSetupData>(_tileSetupDataJson.text);
                }

                return _tileSetupData;
            }
        }

        void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void SetupServices(IGameCoroutineService gameCoroutineService, IJsonService jsonService, IAnimatedTextureFactory textureFactory)
        {
            _gameCoroutineService = gameCoroutineService;

            _idleBreakMainCoroutine = _gameCoroutineService.Run(IdleBreakRoutine());
            _animatedTextureFactory = textureFactory;
            // Must be assigned before SetupTextureController below, which reads SetupData and so
            // needs the JSON service.
            _jsonService = jsonService;
            if (_animator != null)
            {
                _animator.SetTrigger("Reset");
            }
            SetupTextureController();
        }

        IEnumerator<float> IdleBreakRoutine()
        {
            while (true)
            {
                if (_animator != null)
                {
                    if (_animator.GetCurrentAnimatorStateInfo(0).IsTag("Default"))
                    {
                        // Acts only on the pass where the tile enters idle, so the break timer is
                        // not restarted on every pass.
                        if (!_lastWasIdle)
                        {
                            if (_idleBreakCoroutine != null)
                            {
                                _gameCoroutineService.KillCoroutine(_idleBreakCoroutine);
                            }
                            // Clears any trigger still pending, so no leftover break fires as soon
                            // as the tile enters idle.
                            _animator.ResetTrigger("IdleBreak");
                            _idleBreakCoroutine = _gameCoroutineService.Run(StartRandomIdleBreak(Random.Range(6f, 8f)), "DSA_Tile_IdleBreak");
                        }

                        _lastWasIdle = true;
                    }
                    else
                    {
                        // Leaving idle cancels the pending break so none fires mid-animation.
                        if (_lastWasIdle)
                        {
                            if (_idleBreakCoroutine != null)
                            {
                                _gameCoroutineService.KillCoroutine(_idleBreakCoroutine);
                            }
                            _animator.ResetTrigger("IdleBreak");
                        }

                        _lastWasIdle = false;
                    }
                }

                yield return 0f;
            }
        }
        IEnumerator<float> StartRandomIdleBreak(float timeToWait)
        {

            if (_animator == null)
            {
                yield break;
            }

            yield return _gameCoroutineService.WaitForSeconds(timeToWait);
            // Picks a value from 0 to 4, since the integer upper bound is exclusive.
            int randomInt = Random.Range(0, 5);
            _animator.SetInteger("IdleBreakInt", randomInt);
            _animator.SetInteger("RandomInt", randomInt);
            _animator.SetTrigger("IdleBreak");

            // Schedules the next break and replaces the handle, so the watcher always kills the
            // newest link of the chain.
            _idleBreakCoroutine = _gameCoroutineService.Run(StartRandomIdleBreak(Random.Range(6f, 8f)), "DSA_Tile_IdleBreak");
        }

        public void SetupTextureController()
        {
            // Reading SetupData here triggers the JSON deserialization on first use.
            _animatedTextureFactory.Create(this.gameObject, SetupData.AnimatedTextureSetupData).Run();
        }
    }
}
