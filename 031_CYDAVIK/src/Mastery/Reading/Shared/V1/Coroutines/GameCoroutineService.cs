/*
 * Wraps an injected coroutine service so that every coroutine a game starts carries a tag built
 * from the game's activity id. That lets one game's coroutines be paused, resumed or killed as a
 * group. Initialize sets the prefix. Each Run overload then starts work under the default tag or
 * under a prefixed override tag, and override tags used to run work are remembered. The tagless
 * PauseAll, ResumeAll and KillAll visit the default tag plus every remembered tag, and Dispose
 * kills them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CYDAVIK.CoroutineServices.V1.Core;
using CYDAVIK.CoroutineServices.V1.Interfaces;
using CYDAVIK.GameSdk.V1.Interfaces;
using CYDAVIK.KrakenIoc.Core.V1;
using UnityEngine;
using Coroutine = UnityEngine.Coroutine;

namespace CYDAVIK.Mastery.Reading.Shared.V1.Coroutines
{
    public partial class GameCoroutineService : IGameCoroutineService
    {
        /// <summary>
        /// Holds full prefixed tags. The Run override overloads add to it through
        /// GenerateOverrideTag. Pause, resume and kill by name pass false and add nothing.
        /// </summary>
        private readonly HashSet<string> _renderedOverrideTags = new HashSet<string>();

        /// <summary>
        /// Until Initialize runs, the prefix and the default tag are both "default", so an override
        /// "ui" becomes "defaultui".
        /// </summary>
        private string _tagPrefix = "default";
        private string _renderedDefaultTag = "default";

        [Inject]
        private ICoroutineService _coroutineService;

        public void Initialize(IGame game)
        {
            String renderedGameId = game.GameInfo.GameActivityId.ToString();

            // For activity id 42 the prefix is "game-42-" and the default tag is
            // "game-42-default". Call this before any Run with an override tag, because tags
            // already recorded keep the old prefix.
            _tagPrefix = "game-" + renderedGameId + "-";
            _renderedDefaultTag = _tagPrefix + "default";
        }

        public ICoroutineHandle Run(IEnumerator<float> coroutine)
        {
            return _coroutineService.RunCoroutine(coroutine, _renderedDefaultTag);
        }

        /// <summary>
        /// The tag is prefixed and recorded, so the tagless bulk calls later reach this coroutine.
        /// </summary>
        public ICoroutineHandle Run(IEnumerator<float> coroutine, string overrideTag)
        {
            overrideTag = GenerateOverrideTag(overrideTag, true);

            return _coroutineService.RunCoroutine(coroutine, overrideTag);
        }

        public ICoroutineHandle Run(IEnumerator<float> coroutine, Segment timing)
        {
            return _coroutineService.RunCoroutine(coroutine, timing, _renderedDefaultTag);
        }

        public ICoroutineHandle Run(IEnumerator<float> coroutine, Segment timing, string overrideTag)
        {
            overrideTag = GenerateOverrideTag(overrideTag, true);

            return _coroutineService.RunCoroutine(coroutine, timing, overrideTag);
        }

        /// <summary>
        /// Prefixes without recording, so "ui" under id 42 targets "game-42-ui". Returns the count
        /// reported by the underlying service.
        /// </summary>
        public int PauseAll(string overrideTag)
        {
            overrideTag = GenerateOverrideTag(overrideTag, false);

            return _coroutineService.PauseCoroutines(overrideTag);
        }

        public int ResumeAll(string overrideTag)
        {
            overrideTag = GenerateOverrideTag(overrideTag, false);

            return _coroutineService.ResumeCoroutines(overrideTag);
        }

        public int PauseAll()
        {
            return ExecuteOnAllTags(_coroutineService.PauseCoroutines);
        }

        public int ResumeAll()
        {
            return ExecuteOnAllTags(_coroutineService.ResumeCoroutines);
        }

        /// <summary>
        /// With no injected service this does nothing, so Dispose can still run.
        /// </summary>
        public void KillAll()
        {
            if (_coroutineService != null)
            {
                ExecuteOnAllTags(_coroutineService.KillCoroutines);
            }
        }

        public int KillCoroutine(ICoroutineHandle handle)
        {
            return _coroutineService.KillCoroutines(handle);
        }

        /// <summary>
        /// Returns 0 for a null or empty tag, for a missing service, or when the kill throws; the
        /// exception is swallowed. The tag stays in the recorded set.
        /// </summary>
        public int KillAll(string overrideTag)
        {
            int result;

            if (_coroutineService != null && !string.IsNullOrEmpty(overrideTag))
            {
                overrideTag = GenerateOverrideTag(overrideTag, false);

                try
                {
                    result = _coroutineService.KillCoroutines(overrideTag);
                }
                catch
                {
                    result = 0;
                }
            }
            else
            {
                return 0;
            }

            return result;
        }

        public float WaitUntilDone(ICoroutineHandle otherCoroutine)
        {
            return _coroutineService.WaitUntilDone(otherCoroutine);
        }

        public float WaitUntilDone(CustomYieldInstruction operation)
        {
            return _coroutineService.WaitUntilDone(operation);
        }

        public float WaitUntilDone(AsyncOperation asyncOperation)
        {
            return _coroutineService.WaitUntilDone(asyncOperation);
        }

        /// <summary>
        /// Wraps the predicate in a coroutine and passes it to the IEnumerator overload, which
        /// starts it under the default tag; that overload's result is returned.
        /// </summary>
        public float WaitWhile(Func<bool> predicate)
        {
            return WaitUntilDone(WaitWhileAsync(predicate));
        }

        /// <summary>
        /// Yields each step while the predicate is true and ends once it is false.
        /// </summary>
        private static IEnumerator<float> WaitWhileAsync(Func<bool> predicate)
        {
            // The predicate is checked once per step; if it is already false, the coroutine ends
            // without yielding.
            while (predicate())
            {
                yield return 0.0f;
            }
        }

        public float WaitUntilDone(IEnumerator<float> nestedCoroutine)
        {
            // The nested coroutine runs under the default tag, so the tagless KillAll and PauseAll
            // reach it even when the caller used an override tag.
            return _coroutineService.WaitUntilDone(_coroutineService.RunCoroutine(nestedCoroutine, _renderedDefaultTag));
        }

        public float WaitUntilDone(WWW wwwObject)
        {
            return _coroutineService.WaitUntilDone(wwwObject);
        }

        public float WaitForSeconds(float waitTime)
        {
            return _coroutineService.WaitForSeconds(waitTime);
        }

        public void Dispose()
        {
            KillAll();
        }

        /// <summary>
        /// Applies method to the default tag first, then to each recorded tag, and adds the counts:
        /// 2 on the default and 3 on "game-42-ui" give 5.
        /// </summary>
        private int ExecuteOnAllTags(Func<string,int> method)
        {
            int renderedKillCount = 0;
            
            renderedKillCount += method(_renderedDefaultTag);
            
            foreach (string renderedOverrideTag in _renderedOverrideTags)
            {
                renderedKillCount += method(renderedOverrideTag);
            }

            return renderedKillCount;
        }
        
        /// <summary>
        /// Prepends the game prefix; when addToTrackList is true the result joins the set, where
        /// duplicates collapse.
        /// </summary>
        private string GenerateOverrideTag(string overrideTag, bool addToTrackList)
        {
            overrideTag = _tagPrefix + overrideTag;
            
            if (addToTrackList)
            {
                _renderedOverrideTags.Add(overrideTag);
            }

            return overrideTag;
        }
    }
}
